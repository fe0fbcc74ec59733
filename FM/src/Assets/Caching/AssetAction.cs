/*
 * Queues one asset update for synchronization and sends it through GetCustomService(Auth). If that
 * call fails, BeginUpdateAsset is tried once more on S, and only a failure there raises the failed
 * event.
 */
using FM.Service;
using static FM.Service.WS;
using Common.Caching.Synchronization;

namespace FM.Assets.Caching
{
	public class AssetAction : SyncAction<AssetMobile>
	{
		public AssetAction() : base()
		{
		}

		public AssetAction(AssetMobile asset) : base()
		{
			Data = asset;
			ObjectID = asset.MasterID;
		}

		public override void Process()
		{
			GetCustomService(Auth).BeginUpdateAsset(Data, (_,xml) => {
				S.BeginUpdateAsset(Data, (e, x) => {
					DispatchProcessFailedEvent(e);
				}, r => {
					DispatchProcessSucceededEvent();
				});
			}, r => {
				DispatchProcessSucceededEvent();
			});
		}
	}
}
