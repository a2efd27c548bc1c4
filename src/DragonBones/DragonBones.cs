namespace DragonBones
{
    /// <summary>
    /// - Armature 类型。
    /// </summary>
    /// <version>DragonBones 3.0</version>
    /// <language>zh_CN</language>
    public enum ArmatureType
    {
        /// <summary>
        /// - 无节点。
        /// </summary>
        None = -1,
        /// <summary>
        /// - 骨架。
        /// </summary>
        Armature = 0,
        /// <summary>
        /// - 影片剪辑。
        /// </summary>
        MovieClip = 1,
        /// <summary>
        /// - 舞台。
        /// </summary>
        Stage = 2
    }

    /// <summary>
    /// - 动作类型。
    /// </summary>
    /// <version>DragonBones 3.0</version>
    /// <language>zh_CN</language>
    public enum ActionType
    {
        /// <summary>
        /// - 动作类型：动作。
        /// </summary>
        Play = 0,

        /// <summary>
        /// - 动作类型：帧事件。
        /// </summary>
        Frame = 10,

        /// <summary>
        /// - 动作类型：声音事件。
        /// </summary>
        Sound = 11
    }

    /// <summary>
    /// - 动画淡出模式。
    /// </summary>
    /// <version>DragonBones 5.0</version>
    /// <language>zh_CN</language>
    public enum AnimationFadeOutMode
    {
        /// <summary>
        /// - 不淡出动画。
        /// </summary>
        None = 0,

        /// <summary>
        /// - 淡出同层的动画。
        /// </summary>
        SameLayer = 1,

        /// <summary>
        /// - 淡出同组的动画。
        /// </summary>
        SameGroup = 2,

        /// <summary>
        /// - 淡出同层并且同组的动画。
        /// </summary>
        SameLayerAndGroup = 3,

        /// <summary>
        /// - 淡出所有动画。
        /// </summary>
        All = 4,

        /// <summary>
        /// - 不替换同名动画。
        /// </summary>
        Single = 5
    }
}
