/*
 * Wraps one UnityWebRequest at a time and turns its completion into an awaitable string task. Get,
 * Post and PostJson each call Initialize, which throws while a request is still running. Each then
 * builds the request, applies the stored headers and the language header, sends it and returns the
 * task held in tcsText. Update must be polled repeatedly: it fails that task on cancel or error,
 * or sets the response text once the request is done. The typed overloads await the same task and
 * parse the response text as JSON.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace ETModel
{
	internal partial class HttpRequestAsyncComponent : Component
	{
		/// <summary>
		/// Set to true by Initialize and back to false when Update or SetException settles the
		/// request; this is what blocks overlapping requests.
		/// </summary>
		public bool isRuning { get; private set; }

		public UnityWebRequest Request;
		public bool isCancel = false;
		//返回文本
		public ETTaskCompletionSource<string> tcsText;
		//头部数据信息

		private Dictionary<string, string> requestHeadData = new Dictionary<string, string>();
		/// <summary>
		/// Base disposal runs first, then the request is released and the flags and stored headers
		/// are reset, so no headers carry over into a reused instance.
		/// </summary>
		public override void Dispose()
		{
			if (this.IsDisposed)
			{
				return;
			}
			
			base.Dispose();
			this.Request?.Dispose();
			this.Request = null;
			this.isCancel = false;
			this.isRuning = false;
			requestHeadData.Clear();
		}

		public float Progress
		{
			get
			{
				if (this.Request == null)
				{
					return 0f;
				}
				return this.Request.downloadProgress;
			}
		}

		public ulong ByteDownloaded
		{
			get
			{
				if (this.Request == null)
				{
					return 0;
				}

				return this.Request.downloadedBytes;
			}
		}

		public void Update()
		{
			// The id is read before SetResult because the awaiting code it resumes may dispose
			// this component. A changed id afterward means that happened, so the fields below are
			// left alone.
			long instanceId = this.InstanceId;
			if (!this.isRuning)
			{
				return;
			}

			// Cancel is checked before isDone, so a flagged request fails at once even while it is
			// still downloading.
			if (this.isCancel)
			{
				SetException(new Exception($"request error: {this.Request.error}"));
				return;
			}

			if (!this.Request.isDone)
			{
				return;
			}

			// A finished request with a non-empty error, such as a timeout after HttpTimeOut,
			// fails the task instead of returning text.
			if (!string.IsNullOrEmpty(this.Request.error))
			{
				SetException(new Exception($"{this.Request.error}"));
				return;
			}
			
			tcsText.SetResult(Request.downloadHandler.text);
			
			if (this.InstanceId != instanceId)
			{
				return;
			}
			
			this.isRuning = false;
			this.tcsText = null;
		}

		public ETTask<string> Get(string url)
		{
			LogEx.LogInfo(this, $"HTTP [POST] url: {url}.");
			Initialize();

			tcsText = new ETTaskCompletionSource<string>();
		
			this.Request = UnityWebRequest.Get(url);
			this.Request.disposeCertificateHandlerOnDispose = false;
			this.Request.timeout = HttpConstConfig.HttpTimeOut;
			SetGameRequestHeader();
			this.Request.SendWebRequest();
			return tcsText.Task;
		}

		/// <summary>
		/// Awaits the same completion as Get. If the request failed, the await throws and nothing
		/// is parsed; otherwise the body is read again from the download handler and parsed as _Ty.
		/// </summary>
		public async ETTask<_Ty> Get<_Ty>(string url)
		{
			LogEx.LogInfo(this, $"HTTP [POST] url: {url}.");
			Initialize();

			tcsText = new ETTaskCompletionSource<string>();
		
			this.Request = UnityWebRequest.Get(url);
			this.Request.disposeCertificateHandlerOnDispose = false;
			this.Request.timeout = HttpConstConfig.HttpTimeOut;
			SetGameRequestHeader();
			this.Request.SendWebRequest();
			await tcsText.Task;
			return JsonHelper.FromJson<_Ty>(Request.downloadHandler.text);
		}

		/// <summary>
		/// Post请求
		/// </summary>
		/// <param name="url"></param>
		/// <param name="form"></param>
		/// <returns></returns>
		public ETTask<string> Post(string url, Dictionary<string, string> form)
		{
			LogEx.LogInfo(this, $"HTTP [POST] url: {url}. form: {form.Count}");
			Initialize();

			tcsText = new ETTaskCompletionSource<string>();
			
			this.Request = UnityWebRequest.Post(url, form);
			this.Request.disposeCertificateHandlerOnDispose = false;
			this.Request.timeout = HttpConstConfig.HttpTimeOut;
			SetGameRequestHeader();
			this.Request.SendWebRequest();
			return tcsText.Task;
		}

		/// <summary>
		/// Json Post请求
		/// </summary>
		/// <param name="url"></param>
		/// <param name="jsonObj"></param>
		/// <returns></returns>
		public ETTask<string> PostJson(string url, object jsonObj)
		{
			Initialize();

			tcsText = new ETTaskCompletionSource<string>();
			
			// A request built with this constructor has no handlers of its own, so raw upload and
			// buffered download handlers are attached below; without the download handler there
			// would be no text to return.
			this.Request = new UnityWebRequest(url, "POST");
			string strJsonPost = JsonHelper.ToJson(jsonObj);
			LogEx.LogInfo(this, $"HTTP [POST] url: {url}. JSON: {strJsonPost}");
			byte[] postBytes = new System.Text.UTF8Encoding().GetBytes(strJsonPost);
			this.Request.uploadHandler = new UploadHandlerRaw(postBytes);
			this.Request.downloadHandler = new DownloadHandlerBuffer();
			// Content-Type is set before the stored headers and the language header, which are
			// applied afterward.
			this.Request.SetRequestHeader("Content-Type", "application/json");
			this.Request.disposeCertificateHandlerOnDispose = false;
			this.Request.timeout = HttpConstConfig.HttpTimeOut;
			this.SetGameRequestHeader();
			this.Request.SendWebRequest();
			return tcsText.Task;
		}

		public async ETTask<_Ty> PostJson<_Ty>(string url, object jsonObj)
		{
			Initialize();

			tcsText = new ETTaskCompletionSource<string>();
			
			this.Request = new UnityWebRequest(url, "POST");
			string strJsonPost = JsonHelper.ToJson(jsonObj);
			LogEx.LogInfo(this, $"HTTP [POST] url: {url}. JSON: {strJsonPost}");
			byte[] postBytes = new System.Text.UTF8Encoding().GetBytes(strJsonPost);
			this.Request.uploadHandler = new UploadHandlerRaw(postBytes);
			this.Request.downloadHandler = new DownloadHandlerBuffer();
			this.Request.SetRequestHeader("Content-Type", "application/json");
			this.Request.disposeCertificateHandlerOnDispose = false;
			this.Request.timeout = HttpConstConfig.HttpTimeOut;
			this.SetGameRequestHeader();
			this.Request.SendWebRequest();
			await tcsText.Task;
			return JsonHelper.FromJson<_Ty>(Request.downloadHandler.text);
		}

		public void AddRequestHeader(string name, string value)
		{
			// Dictionary.Add throws if the name is already stored. Stored headers persist across
			// requests until they are replaced or the component is disposed.
			requestHeadData.Add(name, value);
		}

		/// <summary>
		/// 设置请求head数据
		/// </summary>
		/// <param name="head_data"></param>
		public void SetRequestHeader(Dictionary<string, string> head_data)
		{
			requestHeadData.Clear();
			foreach (var tmpItem in head_data)
			{
				requestHeadData.Add(tmpItem.Key, tmpItem.Value);
			}
		}

		/// <summary>
		/// 添加项目Head数据
		/// 必须发送语言
		/// </summary>
		private void SetGameRequestHeader()
		{
			foreach (var tmpItem in requestHeadData)
			{
				this.Request.SetRequestHeader(tmpItem.Key, tmpItem.Value);
			}
			// The language header is written last, after every stored header.
			this.Request.SetRequestHeader("lang", GameLanguageComponet.Instance.LanguageKeyConvert);
		}
		
		private void Initialize()
		{
			if (this.isRuning)
			{
				throw new Exception("url request already in running!!!");
			}
			this.isRuning = true;
			
			// The previous request is disposed only after the running check has passed, just
			// before a new one is assigned.
			this.Request?.Dispose();
		}
		
		private void SetException(Exception exception)
		{
			// Clearing tcsText keeps a later call from failing the same task twice; isRuning is
			// reset either way, so a new request can start.
			if (this.tcsText != null)
			{
				this.tcsText.SetException(exception);
				this.tcsText = null;
			}
			this.isRuning = false;
		}
	}
}
