/*
 * Holds a loaded audio clip together with the sessions playing it, and connects AudioComponent's
 * and AudioAsset's lifecycle calls to the event system through the object systems. Each frame,
 * Update removes the sessions whose IsValid is false, runs their end action and disposes them.
 * When that leaves the asset with no sessions, ExpireTime is pushed KeepTime milliseconds ahead.
 * Dispose tears down any remaining sessions and unloads the asset's bundle.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ETModel
{
    [ObjectSystem]
    public class AudioComponentAwakeSystem : AwakeSystem<AudioComponent>
    {
        public override void Awake(AudioComponent self) => self.Awake();
    }

    [ObjectSystem]
    public class AudioComponentLateUpdateSystem : LateUpdateSystem<AudioComponent>
    {
        public override void LateUpdate(AudioComponent self) => self.LateUpdate();
    }

    [ObjectSystem]
    public class AudioComponentDestroySystem : DestroySystem<AudioComponent>
    {
        public override void Destroy(AudioComponent self) => self.Destroy();
    }

    [ObjectSystem]
    public class AudioAssetUpdateSystem : UpdateSystem<AudioAsset>
    {
        public override void Update(AudioAsset self) => self.Update();
    }

    /// <summary>A clip loaded from its bundle, with the sessions playing it.</summary>
    public class AudioAsset : Component
    {
        /// <summary>How long a clip no session plays stays cached.</summary>
        public static long KeepTime = 60 * 1000;

        public SoundType Type;
        public AudioClip Clip;
        public string AssetBundleName;
        /// <summary>
        /// Set in Update to TimeHelper.Now plus KeepTime, in milliseconds since the epoch. With the
        /// default KeepTime, that is 60,000 ms after the last session ended.
        /// </summary>
        public long ExpireTime;
        /// <summary>
        /// Keyed by session InstanceId, so adding the same session twice replaces the entry instead
        /// of duplicating it.
        /// </summary>
        public readonly Dictionary<long, AudioSession> DicAudioSessions = new Dictionary<long, AudioSession>();
        /// <summary>
        /// A scratch list reused every frame. Ended ids are gathered here first because the
        /// dictionary cannot be changed while it is being enumerated.
        /// </summary>
        private readonly List<long> ended = new List<long>();

        public void AddAudioSession(AudioSession session) => this.DicAudioSessions[session.InstanceId] = session;

        /// <summary>Ends the sessions that stopped playing; the clip expires once none is left.</summary>
        public void Update()
        {
            foreach (var kv in this.DicAudioSessions)
            {
                if (!kv.Value.IsValid())
                {
                    this.ended.Add(kv.Key);
                }
            }
            foreach (long id in this.ended)
            {
                AudioSession session = this.DicAudioSessions[id];
                this.DicAudioSessions.Remove(id);
                session.DoEndAction();
                session.Dispose();
            }
            // The expiry is set only on a frame in which sessions actually ended, so an asset that
            // never had a session keeps its old ExpireTime.
            if (this.ended.Count > 0 && this.DicAudioSessions.Count == 0)
            {
                this.ExpireTime = TimeHelper.Now + KeepTime;
            }
            // Cleared each frame so the same ids are never ended twice.
            this.ended.Clear();
        }

        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }
            base.Dispose();
            // The sessions are this asset's children, so they go with it.
            foreach (AudioSession session in this.DicAudioSessions.Values)
            {
                session.Dispose();
            }
            this.DicAudioSessions.Clear();
            if (this.AssetBundleName != null)
            {
                ResourcesComponent.inst?.UnloadBundle(this.AssetBundleName);
                // Cleared after unloading so that a second Dispose path cannot unload the bundle
                // again.
                this.AssetBundleName = null;
            }
        }
    }
}
