/*
 * Extension methods that drive the Spine skeleton inside a FairyGUI GLoader3D. They play single
 * animations or sequences on a track, query and clear tracks, choose the package prefix when
 * loading by url, and switch an outline on the loader's cached materials. A completion callback,
 * or an ETTask in the async variants, is hooked to the last track entry. When the loader's
 * download flag is set, play requests go to CachedAnimations instead of the animation state. The
 * IsDownload delegate must be assigned elsewhere, or LoadSpine always picks the regular package.
 */
using System;
using System.Linq;
using ETModel;
using FairyGUI;
using UnityEngine;
using Spine;
using Spine.Unity;
using AnimationState = Spine.AnimationState;

namespace FairyGUI
{
    public static class GLoader3DHelper
    {
        private const string SPINE_URL_PREFIX = "ui://UISpine/";

        private const string DL_SPINE_URL_PREFIX = "ui://DL_UISpine/";
        
        /// <summary>
        /// Predicate over a bare skeleton name. While it is null, every bare name gets the regular
        /// package prefix.
        /// </summary>
        public static Func<string, bool> IsDownload;

        public static void Play(this GLoader3D self, string animationName, bool loop, PlayCompleteCallback completeCallback = null)
        {
            Play(self, animationName, loop, 0, completeCallback);
        }

        public static void Play(this GLoader3D self, string animationName, bool loop, int index, PlayCompleteCallback completeCallback = null)
        {
            if (self.spineAnimation == null)
            {
                throw new Exception("Skeleton Animation Not Load");
            }

            if (self.download)
            {
                // Stores this method in GLoader3D.SpinePlay only if nothing is stored there yet,
                // then queues the request rather than playing it now.
                GLoader3D.SpinePlay ??= Play;
                self.CachedAnimations(new[] { animationName }, loop, index, completeCallback);
            }
            else
            {
                var trackEntry = self.spineAnimation.state.SetAnimation(index, animationName, loop);

                if (completeCallback != null)
                {
                    if (trackEntry != null)
                    {
                        // Removes both handlers before invoking the callback, so it runs once,
                        // whichever of Complete or Dispose fires first.
                        void EventFun(TrackEntry te)
                        {
                            trackEntry.Complete -= EventFun;
                            trackEntry.Dispose -= EventFun;
                            completeCallback();
                        }

                        trackEntry.Complete += EventFun;
                        trackEntry.Dispose += EventFun;
                    }
                    else
                    {
                        // With no entry to wait on, the callback runs at once, so awaiting code is
                        // not left hanging.
                        completeCallback();
                    }
                }
            }
        }

        /// <summary>
        /// Plays once on track 0 and finishes the task from the completion callback. In download
        /// mode, completion depends on when the cached request is played.
        /// </summary>
        public static ETTask PlayAsync(this GLoader3D self, string animationName)
        {
            var tcs = new ETTaskCompletionSource();
            self.Play(animationName, false, () => { tcs.SetResult(); });
            return tcs.Task;
        }

        public static ETTask PlayAsync(this GLoader3D self, string animationName, int index)
        {
            var tcs = new ETTaskCompletionSource();
            self.Play(animationName, false, index, () => { tcs.SetResult(); });
            return tcs.Task;
        }

        public static void PlaySeq(this GLoader3D self, string[] animationNames, bool loopLast, int index, PlayCompleteCallback completeCallback = null)
        {
            if (self.spineAnimation == null)
            {
                throw new Exception("Skeleton Animation Not Load");
            }

            if (self.download)
            {
                // Same deferral as Play: the sequence is handed to CachedAnimations while
                // downloading.
                GLoader3D.SpinePlaySeq ??= PlaySeq;
                self.CachedAnimations(animationNames, loopLast, index, completeCallback);
            }
            else
            {
                TrackEntry trackEntry = null;
                // The first name replaces whatever is on the track, and later names are queued
                // after it with delay 0. Only the last one may loop. For example, with
                // ["a","b","c"] and loopLast true, a is set, b is queued, and c is queued looping.
                for (var i = 0; i < animationNames.Length; i++)
                {
                    var animationName = animationNames[i];
                    if (i == 0)
                    {
                        trackEntry = self.spineAnimation.state.SetAnimation(index, animationName, i == animationNames.Length - 1 && loopLast);
                    }
                    else
                    {
                        trackEntry = self.spineAnimation.state.AddAnimation(index, animationName, i == animationNames.Length - 1 && loopLast, 0f);
                    }
                }

                // The callback attaches to the last entry only. An empty array leaves trackEntry
                // null, so the callback fires immediately.
                if (completeCallback != null)
                {
                    if (trackEntry != null)
                    {
                        void EventFun(TrackEntry te)
                        {
                            trackEntry.Complete -= EventFun;
                            trackEntry.Dispose -= EventFun;
                            completeCallback();
                        }

                        trackEntry.Complete += EventFun;
                        trackEntry.Dispose += EventFun;
                    }
                    else
                    {
                        completeCallback();
                    }
                }
            }
        }

        public static void PlaySeq(this GLoader3D self, string[] animationNames, bool loopLast, PlayCompleteCallback completeCallback = null)
        {
            self.PlaySeq(animationNames, loopLast, 0, completeCallback);
        }

        public static ETTask PlaySeqAsync(this GLoader3D self, string[] animationNames)
        {
            var tcs = new ETTaskCompletionSource();
            self.PlaySeq(animationNames, false, () => { tcs.SetResult(); });
            return tcs.Task;
        }

        public static ETTask PlaySeqAsync(this GLoader3D self, string[] animationNames, int index)
        {
            var tcs = new ETTaskCompletionSource();
            self.PlaySeq(animationNames, false, index, () => { tcs.SetResult(); });
            return tcs.Task;
        }

        public static bool IsPlaying(this GLoader3D self)
        {
            return self.IsPlaying(0);
        }

        public static bool IsPlaying(this GLoader3D self, int index)
        {
            if (self.spineAnimation == null)
            {
                return false;
            }
            else
            {
                var currentTrackEntry = self.spineAnimation.state.GetCurrent(index);
                // False when the track is empty or its current entry has reached its end.
                return currentTrackEntry != null && !currentTrackEntry.IsComplete;
            }
        }

        public static void LoadSpine(this GLoader3D self, string url)
        {
            // Null or empty urls are ignored and the current url is kept.
            if (url == null || url.Length == 0)
            {
                return;
            }

            // Full package urls are used as given. Bare names get one of two package prefixes.
            if (url.StartsWith("ui://"))
            {
                self.url = url;
            }
            else
            {
                if (IsDownload != null && IsDownload(url))
                {
                    self.url = DL_SPINE_URL_PREFIX + url;
                    if (self.download)
                    {
                        // While the loader is still downloading, the skeleton loops "waiting" on
                        // track 0.
                        self.spineAnimation.state.SetAnimation(0, "waiting", true);
                    }
                }
                else
                {
                    self.url = SPINE_URL_PREFIX + url;
                }
            }
        }

        public static void Stop(this GLoader3D self)
        {
            self.Stop(0);
        }

        public static void Stop(this GLoader3D self, int index)
        {
            if (self.spineAnimation == null)
            {
                return;
            }

            // Clears only the given track. Other tracks keep playing.
            self.spineAnimation.state.ClearTrack(index);
        }

        public static void StopAll(this GLoader3D self)
        {
            if (self.spineAnimation == null)
            {
                return;
            }

            self.spineAnimation.state.ClearTracks();
        }

        //开启轮廓线
        public static void EnbleOutLine(this GLoader3D self, Color clr)
        {
            if (self.DataAsset == null || self.spineAnimation == null)
            {
                return;
            }

            // Materials are collected on first use, and later calls reuse that cache.
            if (self.CacheMaterials.Count == 0)
            {
                self.CacheAllMaterial();
            }

            foreach (var material in self.CacheMaterials)
            {
                SpineMaterialComponent.inst.SetOutlineMat(material, clr);
            }
        }
        
        //关闭轮廓线
        public static void DisableOutLine(this GLoader3D self)
        {
            if (self.spineAnimation == null)
            {
                return;
            }

            // Works only on the cached materials, so if outlines were never enabled, nothing
            // changes.
            foreach (var material in self.CacheMaterials)
            {
                SpineMaterialComponent.inst.DisableOutLine(material);
            }
        }

        public static Material GetMaterial(this GLoader3D self)
        {
            // Returns the value of the first override entry. First throws when the override map is
            // empty.
            return self.spineAnimation.CustomMaterialOverride.First().Value;
        }
    }
}
