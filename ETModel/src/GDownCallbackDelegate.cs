/*
 * Declares the callback a download reports through: a bool result flag and the received bytes.
 */
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;

namespace ETModel
{
	public delegate void GDownCallbackDelegate(bool ret, byte[] data);
}
