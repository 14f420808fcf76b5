// Stand-in for the Spine runtime's setup data: SkeletonData, BoneData, SlotData, Skin, EventData, Event (own code, written from the game's callers).
using System;
using System.Collections.Generic;

namespace Spine
{
    public class SkeletonData
    {
        internal string name;
        internal List<BoneData> bones = new List<BoneData>();
        internal List<SlotData> slots = new List<SlotData>();
        internal List<Skin> skins = new List<Skin>();
        internal List<EventData> events = new List<EventData>();
        internal List<Animation> animations = new List<Animation>();
        // The art is missing: a placeholder (one root bone, no slots) answers any animation or skin name.
        internal bool placeholder;
        internal const float PlaceholderDuration = 1f;

        public string Name { get { return name; } set { name = value; } }
        public List<BoneData> Bones { get { return bones; } }
        public List<SlotData> Slots { get { return slots; } }
        public List<Skin> Skins { get { return skins; } }
        public List<EventData> Events { get { return events; } }
        public List<Animation> Animations { get { return animations; } }

        internal static SkeletonData CreatePlaceholder(string name)
        {
            var data = new SkeletonData { name = name, placeholder = true };
            data.bones.Add(new BoneData("root", null));
            data.skins.Add(new Skin("default"));
            return data;
        }

        public BoneData FindBone(string boneName) { return bones.Find(b => b.name == boneName); }
        public SlotData FindSlot(string slotName) { return slots.Find(s => s.name == slotName); }
        public EventData FindEvent(string eventDataName) { return events.Find(e => e.name == eventDataName); }

        public Skin FindSkin(string skinName)
        {
            Skin skin = skins.Find(s => s.name == skinName);
            // The Spine runtime returns null for an unknown skin name, but a placeholder adds a
            // new empty Skin under that name, so later lookups return that same object.
            if (skin == null && placeholder && skinName != null) skins.Add(skin = new Skin(skinName));
            return skin;
        }

        public Animation FindAnimation(string animationName)
        {
            if (animationName == null) throw new ArgumentNullException("animationName");
            Animation animation = animations.Find(a => a.name == animationName);
            if (animation == null && placeholder)
                animations.Add(animation = new Animation(animationName, new List<Timeline>(), PlaceholderDuration));
            return animation;
        }

        public override string ToString() { return name ?? base.ToString(); }
    }

    public class BoneData
    {
        internal BoneData parent;
        internal string name;
        internal float x, y, rotation, scaleX = 1, scaleY = 1;

        public BoneData(string name, BoneData parent)
        {
            if (name == null) throw new ArgumentNullException("name");
            this.name = name;
            this.parent = parent;
        }

        public BoneData Parent { get { return parent; } }
        public string Name { get { return name; } }
        public float X { get { return x; } set { x = value; } }
        public float Y { get { return y; } set { y = value; } }
        public float Rotation { get { return rotation; } set { rotation = value; } }
        public float ScaleX { get { return scaleX; } set { scaleX = value; } }
        public float ScaleY { get { return scaleY; } set { scaleY = value; } }
        public override string ToString() { return name; }
    }

    public class SlotData
    {
        internal string name;
        internal BoneData boneData;
        internal float r = 1, g = 1, b = 1, a = 1;

        public SlotData(string name, BoneData boneData)
        {
            if (name == null) throw new ArgumentNullException("name");
            if (boneData == null) throw new ArgumentNullException("boneData");
            this.name = name;
            this.boneData = boneData;
        }

        public string Name { get { return name; } }
        public BoneData BoneData { get { return boneData; } }
        public override string ToString() { return name; }
    }

    // Skins only name themselves here: there are no attachments without the art.
    public class Skin
    {
        internal string name;
        public Skin(string name)
        {
            if (name == null) throw new ArgumentNullException("name");
            this.name = name;
        }
        public string Name { get { return name; } }
        public override string ToString() { return name; }
    }

    public class EventData
    {
        internal string name;
        public EventData(string name)
        {
            if (name == null) throw new ArgumentNullException("name");
            this.name = name;
        }
        public string Name { get { return name; } }
        public int Int { get; set; }
        public float Float { get; set; }
        public string String { get; set; }
        public override string ToString() { return name; }
    }

    public class Event
    {
        public Event(EventData data) { Data = data; }
        public EventData Data { get; private set; }
        public int Int { get; set; }
        public float Float { get; set; }
        public string String { get; set; }
        public override string ToString() { return Data.Name; }
    }
}
