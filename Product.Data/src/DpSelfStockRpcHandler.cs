/*
 * Exposes the self-stock list as an RPC service by forwarding each call to an ISelfStockFun
 * resolved from AppService. SecurityDto arguments are converted with ToModel before forwarding,
 * and query results are converted back with ToDto. The constructor subscribes to the service's
 * SelfStockChanged and MarkChanged events and re-raises them as this class's own events. Before
 * re-raising MarkChanged, it reloads SelfStockManager and the sticky notes. Only the service
 * reference is held here; list contents and order live in ISelfStockFun.
 */
using Privotec.Interface.Rpc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalsavan.Sdk;
using Privotec.Sdk;
using Privotec.Util;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Product.Data
{
    public class DpSelfStockRpcHandler : ISelfStockRpcService
    {
        /// <summary>
        /// Resolved once in the constructor and never reassigned; every member reads it.
        /// </summary>
        private readonly Jalsavan.Sdk.ISelfStockFun _selfStockFun;
        public DpSelfStockRpcHandler()
        {
            _selfStockFun = Jalsavan.Sdk.AppService.GetService<Jalsavan.Sdk.ISelfStockFun>();
            // Subscriptions are made once per handler instance, so each instance re-raises every
            // change the service reports.
            _selfStockFun.SelfStockChanged += OnSelfStockChanged;
            _selfStockFun.MarkChanged += OnMarkChanged;
        }
        public event Action<SelfStockChangedEventArgsDto> SelfStockChanged;
        public event Action MarkChanged;
        private void OnSelfStockChanged(object sender, Jalsavan.Sdk.SelfStockChangedEventArgs args)
        {
            // A null args, a null Added or a null Removed becomes an empty list, and securities
            // whose ToDto returns null are dropped, so subscribers always get non-null lists. For
            // example, Added with three securities, one converting to null, yields a two-item
            // list.
            SelfStockChangedEventArgsDto dto = new SelfStockChangedEventArgsDto
            {
                Added = args?.Added?.Select(s => s.ToDto()).Where(d => d != null).ToList() ?? new List<SecurityDto>(),
                Removed = args?.Removed?.Select(s => s.ToDto()).Where(d => d != null).ToList() ?? new List<SecurityDto>()
            };
            SelfStockChanged?.Invoke(dto);
        }
        private void OnMarkChanged()
        {
            // Local caches are reloaded before MarkChanged is raised, so subscribers reading them
            // in their handler see the reloaded data.
            SelfStockManager.instance.reload();
            Privotec.CompositeControl.StickyHelper.ReloadNotesXml();
            MarkChanged?.Invoke();
        }
        public async Task<List<SecurityDto>> Query()
        {
            var securities = await _selfStockFun.Query();
            // Unlike the event handler, null conversions are not filtered here, so the result has
            // one entry per security returned by the service.
            return securities.Select(s => s.ToDto()).ToList();
        }

        /// <summary>
        /// add_to_begin defaults to true and is passed through unchanged.
        /// </summary>
        public void Add(SecurityDto security, bool add_to_begin = true)
        {
            var model_security = security.ToModel();
            _selfStockFun.Add(model_security, add_to_begin);
        }

        public void AddRange(List<SecurityDto> securities, bool add_to_begin = true)
        {
            var model_securities = securities.Select(s => s.ToModel()).ToList();
            _selfStockFun.AddRange(model_securities, add_to_begin);

        }

        public void Remove(SecurityDto security)
        {
            var model_security = security.ToModel();
            _selfStockFun.Remove(model_security);
        }

        public void RemoveRange(List<SecurityDto> securities)
        {
            var model_securities = securities.Select(s => s.ToModel()).ToList();
            _selfStockFun.RemoveRange(model_securities);
        }

        public bool Contains(SecurityDto security)
        {
            var model_security = security.ToModel();
            return _selfStockFun.Contains(model_security);
        }

        /// <summary>
        /// The anchor and the moved securities are converted separately; how the moved items are
        /// placed is decided by ISelfStockFun.
        /// </summary>
        public void MoveSecuritiesBefore(SecurityDto new_position_security, List<SecurityDto> to_be_moved_securities)
        {
            var model_new_position_security = new_position_security.ToModel();
            var model_to_be_moved_securities = to_be_moved_securities.Select(s => s.ToModel()).ToList();
            _selfStockFun.MoveSecuritiesBefore(model_new_position_security, model_to_be_moved_securities);
        }

        public void MoveSecuritiesAfter(SecurityDto new_position_security, List<SecurityDto> to_be_moved_securities)
        {
            var model_new_position_security = new_position_security.ToModel();
            var model_to_be_moved_securities = to_be_moved_securities.Select(s => s.ToModel()).ToList();
            _selfStockFun.MoveSecuritiesAfter(model_new_position_security, model_to_be_moved_securities);
        }

        public void MoveSecuritiesToEnd(List<SecurityDto> to_be_moved_securities)
        {
            var model_to_be_moved_securities = to_be_moved_securities.Select(s => s.ToModel()).ToList();
            _selfStockFun.MoveSecuritiesToEnd(model_to_be_moved_securities);
        }

        public void MoveSecuritiesToBegin(List<SecurityDto> to_be_moved_securities)
        {
            var model_to_be_moved_securities = to_be_moved_securities.Select(s => s.ToModel()).ToList();
            _selfStockFun.MoveSecuritiesToBegin(model_to_be_moved_securities);
        }

        public bool GetIsSelfStockChanged()
        {
            return _selfStockFun.IsSelfStockChanged;
        }

        /// <summary>
        /// If the service raises MarkChanged in response, OnMarkChanged reloads the local caches
        /// before re-raising it to subscribers.
        /// </summary>
        public void NotifyMarkChanged()
        {
            _selfStockFun.NotifyMarkChanged();
        }
    }
}
