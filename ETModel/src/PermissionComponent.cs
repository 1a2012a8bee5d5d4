/*
 * Wraps Android runtime permission requests as awaitable tasks. A permission that is already
 * granted returns Successful at once. Otherwise the first caller for a permission starts one
 * system request and stores a completion source, and later callers join that permission's pending
 * list. The Android callbacks go to OnPermissionCallback, which gives every waiter the same status
 * and removes the entry so that a later call can ask again. Dispose gives any waiters still
 * pending None.
 */
using System;
using System.Collections.Generic;

namespace ETModel
{
    using UnityEngine.Android;
    using UnityEngine.iOS;
    using UnityEngine;


    /// <summary>
    /// 权限管理类
    /// </summary>
    [UnitComponent]
    public class PermissionComponent : Component
    {
        public static PermissionComponent Inst { get; private set; }
        /// <summary>
        /// A key is present only while a system request for that permission is in flight, and its
        /// list holds every caller waiting on that request.
        /// </summary>
        public Dictionary<GamePermission, List<ETTaskCompletionSource<PermissionStatus>>> _permissionWaitTaskSources = new Dictionary<GamePermission, List<ETTaskCompletionSource<PermissionStatus>>>();

        public void Awake()
        {
            Inst = this;
            this._permissionWaitTaskSources.Clear();
        }

        public override void Dispose()
        {
            base.Dispose();
            // Waiters are resolved with None here so that their awaits finish instead of waiting
            // forever once the component is gone.
            foreach (var item in this._permissionWaitTaskSources)
            {
                foreach (var element in item.Value)
                {
                    element.SetResult(PermissionStatus.None);
                }
            }
            this._permissionWaitTaskSources.Clear();
        }

        public static string PermissionStringAndroid(GamePermission permission)
        {
            switch (permission)
            {
                case GamePermission.eMicrophone:
                    return Permission.Microphone;
                case GamePermission.eLocation:
                    return Permission.FineLocation;
                case GamePermission.eExternalStorage:
                    return Permission.ExternalStorageWrite;
                case GamePermission.eCamera:
                    return Permission.Camera;
                // Enum values without a mapping give an empty string after logging, so each new
                // GamePermission needs a case here.
                default:
                    Log.Error($"please add android permission string here as above");
                    return "";
            }
        }

        /// <summary>
        /// 请求权限； 已经申请过的权限，或者已有的权限，直接返回；否则弹是否允许的弹窗
        /// </summary>
        /// <param name="permission"></param>
        /// <returns></returns>
        public async ETTask<PermissionStatus> RequestGamePermission(GamePermission permission)
        {
            Log.Error($"======RequestGamePermission======={permission}");
            if (this.CheckPermission(permission))
            {
                return PermissionStatus.Successful; //已申请权限，直接返回true
            }

            //同时发起2个权限请求，第一个弹窗没处理完，第二次申请的权限，会给出拒绝的结果返回
            //统一处理：在顺序队列中，处理发起权限请求，最后给队列中的每个发起者返回相同的结果
            //REQUEST时就阻塞后续功能执行，直到询问弹窗处理完毕
            ETTaskCompletionSource<PermissionStatus> tcs = new ETTaskCompletionSource<PermissionStatus>();

            //如果已经发起权限请求，则此方法只是加入等待完成列表，不发真正发起权限请求
            if (this._permissionWaitTaskSources.TryGetValue(permission, out var waitlist))
            {
                // A second concurrent caller does not send another system request; it gets the
                // same result as the first.
                waitlist.Add(tcs);
                return await tcs.Task;
            }

            //进行真正的权限申请
            this._permissionWaitTaskSources.Add(permission, new List<ETTaskCompletionSource<PermissionStatus>>() { tcs });
            var callbacks = new PermissionCallbacks();
            callbacks.PermissionGranted += (s) => {
                Log.Info("授权成功" + s);
                this.OnPermissionCallback(permission, PermissionStatus.Successful);
            };
            callbacks.PermissionDenied += (s) => {
                Log.Error("授权失败" + s);
                this.OnPermissionCallback(permission, PermissionStatus.Denied);
            };
            callbacks.PermissionDeniedAndDontAskAgain += (s) => {
                Log.Error("禁止授权" + s);
                this.OnPermissionCallback(permission, PermissionStatus.DeniedAndDontAskAgain);
            };
            Permission.RequestUserPermission(PermissionStringAndroid(permission), callbacks);

            return await tcs.Task;
        }

        //从状态结果获取权限结果, 回调给等待列表
        public void OnPermissionCallback(GamePermission permission, PermissionStatus status)
        {
            if (status != PermissionStatus.Successful)
            {
                Log.Error($"Request permission failed. status={status}");
            }
            // A callback for a permission with no pending entry, for example one arriving after
            // Dispose, is ignored.
            if (this._permissionWaitTaskSources.TryGetValue(permission, out var waitlist))
            {
                // Removing the key first lets a waiter's continuation, or the next
                // RequestGamePermission for this permission, start a fresh system request.
                this._permissionWaitTaskSources.Remove(permission);
                foreach (var ele in waitlist)
                {
                    ele.SetResult(status);
                }
            }
        }


        //检查权限
        public bool CheckPermission(GamePermission permission)
        {
            return Permission.HasUserAuthorizedPermission(PermissionStringAndroid(permission));
        }

        /// <summary>
        /// When request is true, the system dialog is shown without callbacks and the method still
        /// returns false at once, so the caller has to check again later to see the outcome.
        /// </summary>
        public bool CheckMicrophonePermission(bool request)
        {
            if (!Permission.HasUserAuthorizedPermission(Permission.Microphone))
            {
                if (request)
                {
                    Permission.RequestUserPermission(Permission.Microphone);
                }
                return false;
            }
            return true;
        }

        public PermissionStatus GetLocationPermissionState() //与权限是否允许无关，如果没有开启定位服务，永远是拒绝状态
        {
            // Only Denied or Successful can come back; the app's location permission itself is not
            // checked here.
            if (!Input.location.isEnabledByUser)
            {
                return PermissionStatus.Denied;
            }
            return PermissionStatus.Successful;
        }
    }
}
