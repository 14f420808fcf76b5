/*
 * Apply receives a skeleton, the previous and current time, an event list and alpha.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Spine
{
	public interface Timeline
	{
		void Apply(Skeleton skeleton, float lastTime, float time, List<Event> events, float alpha);
	}
}
