/*
 * Contract for a voice backend with two sides. Live room voice is gated by capture, send, playback
 * and receive switches and joined through awaitable room calls that report success as a bool.
 * Recorded voice files are recorded, played, uploaded, downloaded and turned into text.
 */
using UnityEngine;


namespace ETModel
{	
	public interface VoiceChatInterface
	{
		bool EnableAudioCaptureDevice { get; set; } // 是否开启麦克风
		bool EnableAudioSend { get; set; } // 是否发送语音
		bool EnableAudioPlayDevice { get; set; } // 是否开启扬声器
		bool EnableAudioRecv { get; set; } // 是否开启接收语音
		bool RoomEntered { get; }
		string RoomId { get; }
		/// <summary>
		/// Volumes are plain ints; the contract sets no range.
		/// </summary>
		int MicVolume { get; set; } // 麦克风
		int SpeakerVolume { get; set; } // 扬声器

		void Init(params object[] args);
		void Dispose();
		void Update();

		ETTask<bool> EnterRoom(string roomId);
		ETTask<bool> ExitRoom();
		ETTask<bool> SwitchRoom(string roomId);
		void SetVoiceType(VoiceChatComponent.VoiceTypes type);
		
		int PttMicVolume { get; set; }

		int PttSpeakerVolume { get; set; }

        int SetMaxMessageLength(int msTime);
		
		int StartRecordingWithStreamingRecognition(string fileDir);
        int StartRecordingWithStreamingRecognition(string filePath, string speechLanguage, string translateLanguage);

		int StartRecording(string fileDir);
		ETTask<RecordFile> StopRecording();
        int PauseRecording();
        int ResumeRecording();

        int CancelRecording();
		
		int GetPttMicLevel();
		ETTask<int> PlayRecordedFile(string filePath, VoiceChatComponent.VoiceTypes voiceType);
        int StopPlayFile();

		int GetFileSize(string filePath);

		int GetVoiceFileDuration(string filePath);
		
		/// <summary>
		/// Upload and download both yield a RecordFileWithId, and SpeechToText takes a file id
		/// rather than a local path.
		/// </summary>
		ETTask<RecordFileWithId> UploadRecordedFile(string filePath);
		ETTask<RecordFileWithId> DownloadRecordedFile(string fileID, string downloadFilePath);
		
		ETTask<RecordText> SpeechToText(string fileID, string speechLanguage, string translatelanguage);

	}
}
