/*
 * Pairs a resource path with a version string in one value type.
 */
using UnityEngine;

namespace ETModel
{
	public struct ResInfo
	{
		public string path;
		public string version;
	}
}
