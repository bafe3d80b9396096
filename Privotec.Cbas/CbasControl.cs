using Newtonsoft.Json;

namespace Privotec.Cbas
{
    /// <summary>
    /// Records usage events (one JSON line each: id, page, kind, key and mouse input, action names,
    /// parameters, time) into PrivotecCbas.Current, which batches them.
    /// </summary>
    public static class CbasControl
    {
        /// <summary>
        /// Page of the events sent without a page of their own.
        /// </summary>
        public const string DefaultPage = "Global";

        private static readonly HashSet<string> SentOnce = new HashSet<string>();

        public static void SendActionAnywhere(int id, string page, CbasKeyInput keyInput, CbasMouseInput mouseInput, CbasBurying burying = CbasBurying.None, Dictionary<string, string> param = null, params string[] documentations)
        {
            var record = new
            {
                id,
                page,
                type = burying.ToString(),
                key = keyInput ?? CbasKeyInput.NoneKey,
                mouse = (mouseInput ?? CbasMouseInput.NoneMouse).Left_value.ToString(),
                action = documentations ?? new string[0],
                param,
                time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
            };
            PrivotecCbas.Current.Add(JsonConvert.SerializeObject(record, Formatting.None));
        }

        public static void SendActionInPage(int id, CbasKeyInput keyInput, CbasMouseInput mouseInput, params string[] actionName)
        {
            SendActionAnywhere(id, DefaultPage, keyInput, mouseInput, CbasBurying.None, null, actionName);
        }

        public static void SendActionInPage(int id, CbasBurying burying, params string[] actionName)
        {
            SendActionAnywhere(id, DefaultPage, CbasKeyInput.NoneKey, CbasMouseInput.NoneMouse, burying, null, actionName);
        }

        /// <summary>
        /// Sends the event only the first time this process sees the id, page and action.
        /// </summary>
        public static void SendActionOnce(int id, string page, string action, CbasKeyInput keyInput, CbasMouseInput mouseInput, CbasBurying burying, params string[] actionName)
        {
            lock (SentOnce)
            {
                if (!SentOnce.Add($"{id}\n{page}\n{action}"))
                {
                    return;
                }
            }
            SendActionAnywhere(id, page, keyInput, mouseInput, burying, null, new[] { action }.Concat(actionName ?? new string[0]).ToArray());
        }
    }
}
