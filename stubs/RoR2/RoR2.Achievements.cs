// Stand-in for RoR2's achievements and unlocks: [RegisterAchievement] classes installed for the local user, body requirements, server trackers, grants.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RoR2.Achievements;
using UnityEngine;

namespace RoR2
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class RegisterAchievementAttribute : Attribute
    {
        public readonly string identifier;
        public readonly string unlockableRewardIdentifier;
        public readonly Type serverTrackerType;

        /// <summary>
        /// The prerequisite and the lunar coin reward are dropped here, so no achievement waits on
        /// another; the game keeps both.
        /// </summary>
        public RegisterAchievementAttribute(string identifier, string unlockableRewardIdentifier, string prerequisiteAchievementIdentifier, uint lunarCoinReward, Type serverTrackerType = null)
        {
            this.identifier = identifier;
            this.unlockableRewardIdentifier = unlockableRewardIdentifier;
            this.serverTrackerType = serverTrackerType;
        }
    }

    public partial class UnlockableDef : ScriptableObject
    {
        public string cachedName;
        public string nameToken;
        public Sprite achievementIcon;
    }

    // The local user's profile: what it has unlocked and achieved.
    public partial class UserProfile
    {
        /// <summary>
        /// One static profile stands for every local user here; the game keeps a profile for each
        /// local user.
        /// </summary>
        public static readonly UserProfile local = new UserProfile();
        internal readonly HashSet<string> achievements = new HashSet<string>();
        public bool HasAchievement(string achievementName) => achievements.Contains(achievementName);
    }

    static partial class AchievementManager
    {
        static readonly List<BaseAchievement> installed = new List<BaseAchievement>();

        // Every [RegisterAchievement] class of the loaded assemblies, one instance for the local user.
        internal static void Load()
        {
            // The application object checks the local user's body every frame.
            UnityEngine.Object.DontDestroyOnLoad(RoR2Application.instance);
            var stubs = typeof(BaseAchievement).Assembly;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly != stubs && !assembly.GetReferencedAssemblies().Any(a => a.Name == stubs.GetName().Name)) continue;
                foreach (var type in assembly.GetTypes())
                {
                    var attribute = type.GetCustomAttribute<RegisterAchievementAttribute>();
                    if (attribute == null || type.IsAbstract || !typeof(BaseAchievement).IsAssignableFrom(type)) continue;
                    if (installed.Any(a => a.attribute.identifier == attribute.identifier)) continue;
                    var achievement = (BaseAchievement)Activator.CreateInstance(type);
                    achievement.attribute = attribute;
                    installed.Add(achievement);
                    achievement.OnInstall();
                }
            }
        }

        internal static void Update()
        {
            var users = NetworkUser.readOnlyLocalPlayersList;
            var body = users.Count > 0 ? users[0].GetCurrentBody() : null;
            foreach (var achievement in installed.ToArray()) achievement.Track(body);
        }
    }
}

namespace RoR2.Achievements
{
    public abstract partial class BaseAchievement
    {
        internal RegisterAchievementAttribute attribute;
        BodyIndex requiredBodyIndex = BodyIndex.None;
        bool bodyMet;
        BaseServerAchievement serverTracker;

        public virtual void OnInstall() => requiredBodyIndex = LookUpRequiredBodyIndex();
        public virtual BodyIndex LookUpRequiredBodyIndex() => BodyIndex.None;
        public virtual void OnBodyRequirementMet() { }
        public virtual void OnBodyRequirementBroken() { }

        // Called each frame with the local user's body: met while it is the required body.
        internal void Track(CharacterBody body)
        {
            bool met = requiredBodyIndex != BodyIndex.None && body && body.bodyIndex == requiredBodyIndex && !UserProfile.local.HasAchievement(attribute.identifier);
            if (met == bodyMet) return;
            bodyMet = met;
            if (met) OnBodyRequirementMet();
            else OnBodyRequirementBroken();
        }

        public void SetServerTracked(bool shouldTrack)
        {
            if (shouldTrack == (serverTracker != null) || attribute.serverTrackerType == null) return;
            if (shouldTrack)
            {
                serverTracker = (BaseServerAchievement)Activator.CreateInstance(attribute.serverTrackerType, true);
                serverTracker.achievement = this;
                serverTracker.OnInstall();
            }
            else
            {
                serverTracker.OnUninstall();
                serverTracker = null;
            }
        }

        // Once: the reward is unlocked for the local user.
        public void Grant()
        {
            // Here granting only adds the identifier to the local profile and logs the reward; the
            // game also awards the unlockable and the lunar coin reward.
            if (!UserProfile.local.achievements.Add(attribute.identifier)) return;
            Engine.Log($"unlocked: {attribute.unlockableRewardIdentifier} ({attribute.identifier})");
        }
    }

    public partial class BaseServerAchievement
    {
        internal BaseAchievement achievement;
        public void Grant() => achievement.Grant();
        public virtual void OnInstall() { }
        public virtual void OnUninstall() { }
    }
}
