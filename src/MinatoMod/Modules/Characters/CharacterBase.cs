using RoR2;
using UnityEngine;

namespace MinatoMod.Modules.Characters
{
    public abstract class CharacterBase<T> where T : CharacterBase<T>, new()
    {
        public static T instance;

        public abstract string assetBundleName { get; }
        public abstract string bodyName { get; }
        public abstract string masterName { get; }
        public abstract string modelPrefabName { get; }

        public abstract BodyInfo bodyInfo { get; }
        public abstract CustomRendererInfo[] customRendererInfos { get; }
        public abstract ItemDisplaysBase itemDisplays { get; }

        public abstract AssetBundle assetBundle { get; protected set; }
        public abstract GameObject bodyPrefab { get; protected set; }
        public abstract CharacterBody prefabCharacterBody { get; protected set; }
        public abstract GameObject characterModelObject { get; protected set; }
        public abstract CharacterModel prefabCharacterModel { get; protected set; }

        public virtual void Initialize()
        {
            instance = this as T;
            InitializeCharacter();
        }

        public virtual void InitializeCharacter() { throw null; }

        public abstract void InitializeEntityStateMachines();
        public abstract void InitializeSkills();
        public abstract void InitializeSkins();
        public abstract void InitializeCharacterMaster();
    }
}
