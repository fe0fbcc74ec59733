/*
 * Wraps a room update as a sync action that reports its outcome through the base class's dispatch
 * methods.
 */
using Common.Caching;
using Common.Caching.Synchronization;
using FM.Service;

namespace FM.Assets.Caching
{
    public class RoomAction : SyncAction<RoomMobile>
    {
        public RoomAction()
        {
        }

        public RoomAction(RoomMobile room)
        {
            Data = room;
            ObjectID = room.MasterID;
        }

        public override void Process()
        {
            // The custom service is tried first; its exception is dropped and the room is resent
            // through WS.S, so a failure is reported only when that second call fails.
            WS.GetCustomService(Auth).BeginUpdateRoom(Data, (custException, xml) =>
            {
                // Synchronize with server
                WS.S.BeginUpdateRoom(Data, (exception, x) =>
                {
                    DispatchProcessFailedEvent(exception);
                }, r => DispatchProcessSucceededEvent());
            }, r => DispatchProcessSucceededEvent());
        }
    }
}
