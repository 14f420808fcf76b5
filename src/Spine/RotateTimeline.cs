using System.Collections.Generic;

namespace Spine {
	public class RotateTimeline : CurveTimeline {
		protected const int PREV_FRAME_TIME = -2;
		protected const int FRAME_VALUE = 1;

		internal int boneIndex;
		internal float[] frames;

		public RotateTimeline (int frameCount) : base (frameCount) {
			// Two floats per key, time then angle, so 3 frames need 6 entries.
			frames = new float[frameCount << 1];
		}

		/// <summary>
		/// The index of the bone in Skeleton.getBones() that will be changed.
		/// </summary>
		public int BoneIndex {
			get { return boneIndex; }
			set { boneIndex = value; }
		}
		/// <summary>
		/// The time in seconds and angle in degrees for each key frame. 
		/// </summary>
		public float[] Frames {
			get { return frames; }
			set { frames = value; }
		}

		/// <summary>
		/// Sets the time and angle for the specified frame.
		/// </summary>
		/// <param name="frameIndex">Between 0 and frameCount, inclusive.</param>
		/// <param name="time">Seconds</param>
		/// <param name="angle">Degrees</param>
		public void SetFrame (int frameIndex, float time, float angle) {
			frameIndex <<= 1;
			frames[frameIndex] = time;
			frames[frameIndex + 1] = angle;
		}

		override public void Apply (Skeleton skeleton, float lastTime, float time, List<Event> firedEvents, float alpha) {
			float[] frames = this.frames;
			// Before the first key, the bone is left unchanged.
			if (time < frames[0]) return; // Time is before first frame.

			Bone bone = skeleton.bones[boneIndex];

			if (time >= frames[frames.Length - 2]) { // Time is after last frame.
				// Angles are relative to the setup rotation. Wrapping to [-180, 180] turns the
				// bone the short way, e.g. +20 rather than -340.
				float amount = bone.data.rotation + frames[frames.Length - 1] - bone.rotation;
				while (amount > 180) 
					amount -= 360;
				while (amount < -180) 
					amount += 360;
				bone.rotation += amount * alpha;
				return;
			}

			// Interpolate between the previous frame and the current frame.
			int frame = Animation.binarySearch(frames, time, 2);
			float prevRotation = frames[frame - 1];
			float frameTime = frames[frame];
			// Example: previous key 1.0, next key 2.0, time 1.25 gives 1 - (-0.75 / -1) = 0.25.
			float percent = 1 - (time - frameTime) / (frames[frame + RotateTimeline.PREV_FRAME_TIME] - frameTime);
			// (frame >> 1) - 1 is the previous key, whose curve shapes the clamped percent.
			percent = GetCurvePercent((frame >> 1) - 1, percent < 0 ? 0 : (percent > 1 ? 1 : percent));

			float amount2 = frames[frame + RotateTimeline.FRAME_VALUE] - prevRotation;
			while (amount2 > 180) 
				amount2 -= 360;
			while (amount2 < -180) 
				amount2 += 360;
			// Wrapped again because the target is compared with the bone's current rotation.
			amount2 = bone.data.rotation + (prevRotation + amount2 * percent) - bone.rotation;
			while (amount2 > 180) {
				amount2 -= 360;
			}
			while (amount2 < -180) {
				amount2 += 360;
			}
			// alpha 1 sets the angle fully. 0.5 moves halfway from the current rotation.
			bone.rotation += amount2 * alpha;
		}
	}
}
