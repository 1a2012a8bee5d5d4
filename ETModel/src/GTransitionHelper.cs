/*
 * Awaitable and reset wrappers around FairyGUI transitions; the async methods return a task that
 * completes from the transition's completion callback.
 */
using FairyGUI;
using UnityEngine;

namespace ETModel
{
	public static class GTransitionHelper
	{
		public static ETTask PlayAsync(this Transition trans)
		{
			var tcs = new ETTaskCompletionSource();
			trans.Play(() =>
			{
				tcs.SetResult();
			});
			return tcs.Task;
		}
		
		public static ETTask PlayReverseAsync(this Transition trans)
		{
			var tcs = new ETTaskCompletionSource();
			trans.PlayReverse(() =>
			{
				tcs.SetResult();    
			});
			return tcs.Task;
		}

		public static void ResetToEnd(this Transition trans, bool processCallback = false)
		{
			// An idle transition is started first; its completion callback is processed only if it
			// was already playing and processCallback is set.
			bool bNotPlaying = !trans.playing;
			if(bNotPlaying)
			{
				trans.Play(); // 需要保证是播放状态否则Stop会有异常
			}
			trans.Stop(true, !bNotPlaying && processCallback); // 第一个参数True 是Set到最后一帧  第二个参数 要不要处理PlayComplete回调
		}

		public static void ResetToBegin(this Transition trans, bool processCallback = false)
		{
			if(trans.playing) // 需要先停止原有播放 否则不会重置从第一帧
			{
				trans.Stop(false, processCallback);
			}
			// Play followed by an immediate Stop(false, false) leaves the transition on its first
			// frame without running a completion callback.
			trans.Play();
			trans.Stop(false, false);
		}
		
		public static ETTask ResumePlayingAsync(this Transition trans)
		{
			var taskCompletionSource = new ETTaskCompletionSource();
			// A transition that is not paused logs and completes the task at once.
			if (!trans.Paused)
			{
				Log.Error($"Cound not Resume Playing Effect Transition name: {trans.name} not paused");
				taskCompletionSource.SetResult();
				return taskCompletionSource.Task;
			}
			// The handler is added with += and stays attached after it completes.
			trans.onComplete += () =>
			{
				taskCompletionSource.SetResult();
			};
			trans.SetPaused(false);
			return taskCompletionSource.Task;
		}
	}
}
