/*
 * Holds a start and end TimeSpan, and Contains counts a time equal to either bound as inside.
 */
using System;

public class TimeRange {
	public TimeSpan startTime;
	public TimeSpan endTime;

	public TimeRange(TimeSpan startTime, TimeSpan endTime)
	{
		this.startTime = startTime;
		this.endTime = endTime;
	}
	
	/// 指定した時間範囲に含まれるかどうか
	public bool Contains(TimeSpan nowTime)
	{
		return (startTime <= nowTime && nowTime <= endTime);
	}
}
