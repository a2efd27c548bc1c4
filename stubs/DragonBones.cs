// Stand-in for the DragonBones runtime (UnityArmatureComponent and its animation events). No
// skeleton data ships, so every animation has one placeholder length, Animation.LENGTH = 1 s,
// advancing in scaled time while the armature is active. Play(name, times) with times > 0 sends
// "complete" after times x LENGTH; times <= 0 loops.
using System.Collections.Generic;
using UnityEngine;

namespace DragonBones
{
    public delegate void ListenerDelegate<T>(string type, T eventObject);

    public class AnimationState
    {
        public string name;
    }

    public class EventObject
    {
        public const string COMPLETE = "complete";
        public AnimationState animationState;
    }

    public class Animation
    {
        public const float LENGTH = 1;
        internal AnimationState state;
        internal float time_left;

        public AnimationState Play(string animationName, int playTimes)
        {
            state = new AnimationState { name = animationName };
            time_left = playTimes > 0 ? playTimes * LENGTH : float.PositiveInfinity;
            return state;
        }
    }

    public class UnityArmatureComponent : MonoBehaviour
    {
        public readonly Animation animation = new Animation();
        readonly List<(string type, ListenerDelegate<EventObject> listener)> listeners = new List<(string, ListenerDelegate<EventObject>)>();

        public void AddDBEventListener(string type, ListenerDelegate<EventObject> listener)
        {
            listeners.Add((type, listener));
        }

        void Update()
        {
            if (animation.state == null)
            {
                return;
            }
            animation.time_left -= Time.deltaTime;
            if (animation.time_left <= 0)
            {
                var done = new EventObject { animationState = animation.state };
                animation.state = null;
                foreach (var l in listeners.ToArray())
                {
                    if (l.type == EventObject.COMPLETE)
                    {
                        l.listener(EventObject.COMPLETE, done);
                    }
                }
            }
        }
    }
}
