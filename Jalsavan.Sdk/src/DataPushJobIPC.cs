/*
 * Stopping this push job unsubscribes its quote stream, identified by ID.
 */
using Privotec.Core.Protocols;

namespace Jalsavan.Sdk {
	public class DataPushJobIPC : DataPushJob {
		public override void Stop() {
            DataCenterWrap.UnSubscribeQuote(ID);
        }
	}
}
