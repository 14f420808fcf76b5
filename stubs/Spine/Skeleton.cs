// Stand-in for the Spine runtime's posed skeleton: Skeleton, Bone, Slot (own code, written from the game's callers).
using System;
using System.Collections.Generic;

namespace Spine
{
    public class Skeleton
    {
        internal SkeletonData data;
        internal List<Bone> bones = new List<Bone>();
        internal List<Slot> slots = new List<Slot>();
        internal Skin skin;
        internal float r = 1, g = 1, b = 1, a = 1;
        internal float time, x, y;
        internal bool flipX, flipY;

        public Skeleton(SkeletonData data)
        {
            if (data == null) throw new ArgumentNullException("data");
            this.data = data;
            foreach (BoneData boneData in data.bones)
                bones.Add(new Bone(boneData, this, boneData.parent == null ? null : bones[data.bones.IndexOf(boneData.parent)]));
            foreach (SlotData slotData in data.slots)
                slots.Add(new Slot(slotData, bones[data.bones.IndexOf(slotData.boneData)]));
            UpdateWorldTransform();
        }

        public SkeletonData Data { get { return data; } }
        public List<Bone> Bones { get { return bones; } }
        public List<Slot> Slots { get { return slots; } }
        public Skin Skin { get { return skin; } }
        public float R { get { return r; } set { r = value; } }
        public float G { get { return g; } set { g = value; } }
        public float B { get { return b; } set { b = value; } }
        public float A { get { return a; } set { a = value; } }
        public float Time { get { return time; } set { time = value; } }
        public float X { get { return x; } set { x = value; } }
        public float Y { get { return y; } set { y = value; } }
        public bool FlipX { get { return flipX; } set { flipX = value; } }
        public bool FlipY { get { return flipY; } set { flipY = value; } }

        public void UpdateWorldTransform() { foreach (Bone bone in bones) bone.UpdateWorldTransform(); }
        public void SetToSetupPose() { SetBonesToSetupPose(); SetSlotsToSetupPose(); }
        public void SetBonesToSetupPose() { foreach (Bone bone in bones) bone.SetToSetupPose(); }
        public void SetSlotsToSetupPose() { foreach (Slot slot in slots) slot.SetToSetupPose(); }
        public Bone FindBone(string boneName) { return bones.Find(bone => bone.data.name == boneName); }
        public Slot FindSlot(string slotName) { return slots.Find(slot => slot.data.name == slotName); }
        public void Update(float delta) { time += delta; }

        public void SetSkin(string skinName)
        {
            Skin found = data.FindSkin(skinName);
            if (found == null) throw new ArgumentException("Skin not found: " + skinName);
            // Only the skin is stored here. The Spine runtime's SetSkin also attaches the new
            // skin's attachments to the slots, which this stub cannot do because its Skin holds
            // none.
            skin = found;
        }
    }

    public class Bone
    {
        internal BoneData data;
        internal Skeleton skeleton;
        internal Bone parent;
        internal float x, y, rotation, scaleX, scaleY;
        internal float m00, m01, m10, m11, worldX, worldY, worldRotation, worldScaleX, worldScaleY;

        public Bone(BoneData data, Skeleton skeleton, Bone parent)
        {
            if (data == null) throw new ArgumentNullException("data");
            if (skeleton == null) throw new ArgumentNullException("skeleton");
            this.data = data;
            this.skeleton = skeleton;
            this.parent = parent;
            SetToSetupPose();
        }

        public BoneData Data { get { return data; } }
        public Bone Parent { get { return parent; } }
        public float X { get { return x; } set { x = value; } }
        public float Y { get { return y; } set { y = value; } }
        public float Rotation { get { return rotation; } set { rotation = value; } }
        public float ScaleX { get { return scaleX; } set { scaleX = value; } }
        public float ScaleY { get { return scaleY; } set { scaleY = value; } }
        public float WorldX { get { return worldX; } }
        public float WorldY { get { return worldY; } }
        public float WorldRotation { get { return worldRotation; } }

        public void SetToSetupPose()
        {
            x = data.x; y = data.y; rotation = data.rotation; scaleX = data.scaleX; scaleY = data.scaleY;
        }

        // The local transform composed onto the parent's world transform; the root takes the skeleton's flips.
        public void UpdateWorldTransform()
        {
            // Rotation and scale are always inherited from the parent here, whereas Spine 2.x
            // bones can turn either off through the inheritRotation and inheritScale flags on
            // BoneData.
            if (parent != null)
            {
                worldX = x * parent.m00 + y * parent.m01 + parent.worldX;
                worldY = x * parent.m10 + y * parent.m11 + parent.worldY;
                worldScaleX = parent.worldScaleX * scaleX;
                worldScaleY = parent.worldScaleY * scaleY;
                worldRotation = parent.worldRotation + rotation;
            }
            else
            {
                worldX = skeleton.flipX ? -x : x;
                worldY = skeleton.flipY ? -y : y;
                worldScaleX = scaleX;
                worldScaleY = scaleY;
                worldRotation = rotation;
            }
            double radians = worldRotation * Math.PI / 180;
            float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
            m00 = cos * worldScaleX; m10 = sin * worldScaleX;
            m01 = -sin * worldScaleY; m11 = cos * worldScaleY;
            if (skeleton.flipX) { m00 = -m00; m01 = -m01; }
            if (skeleton.flipY) { m10 = -m10; m11 = -m11; }
        }

        public override string ToString() { return data.name; }
    }

    /// <summary>
    /// Unlike the Spine runtime's Slot, this one has no attachment, so nothing on it can be shown
    /// or swapped.
    /// </summary>
    public class Slot
    {
        internal SlotData data;
        internal Bone bone;
        internal float r, g, b, a;

        public Slot(SlotData data, Bone bone)
        {
            if (data == null) throw new ArgumentNullException("data");
            if (bone == null) throw new ArgumentNullException("bone");
            this.data = data;
            this.bone = bone;
            SetToSetupPose();
        }

        public SlotData Data { get { return data; } }
        public Bone Bone { get { return bone; } }
        public float R { get { return r; } set { r = value; } }
        public float G { get { return g; } set { g = value; } }
        public float B { get { return b; } set { b = value; } }
        public float A { get { return a; } set { a = value; } }
        public void SetToSetupPose() { r = data.r; g = data.g; b = data.b; a = data.a; }
        public override string ToString() { return data.name; }
    }
}
