/*
 * Queues one energy measurement update and sends it through GetCustomService(Auth). If that call
 * fails, BeginUpdateEnergyMeasurement is tried on S, and only a second failure raises the failed
 * event. The constructor sets only Data.
 */
using FM.Service;
using static FM.Service.WS;
using Common.Caching.Synchronization;

namespace FM.Measurements.Caching
{
	public class MeasurementAction : SyncAction<MeasurementMobile>
	{
		public MeasurementAction() : base()
		{
		}

		public MeasurementAction(MeasurementMobile Measurement) : base()
		{
			Data = Measurement;
		}

		public override void Process()
		{
			GetCustomService(Auth).BeginUpdateEnergyMeasurement(Data, (_,xml) => {
				S.BeginUpdateEnergyMeasurement(Data, (e, x) => {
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
