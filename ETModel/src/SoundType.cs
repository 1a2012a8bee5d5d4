/*
 * Sound categories; None is 0, the default of an unset value.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace ETModel
{
	public enum SoundType
	{
		None,
		Music,
		Effect,
	}
}
