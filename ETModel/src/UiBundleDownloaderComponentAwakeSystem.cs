/*
 * Gives each new BundleDownloaderComponent an empty bundle queue, an empty downloaded set and no
 * current download.
 */
using System.Collections.Generic;
using ETModel;

namespace ETModel
{
	public class UiBundleDownloaderComponentAwakeSystem : AwakeSystem<BundleDownloaderComponent>
	{
		public override void Awake(BundleDownloaderComponent self)
		{
			self.bundles = new Queue<string>();
			self.downloadedBundles = new HashSet<string>();
			self.downloadingBundle = "";
		}
	}
}
