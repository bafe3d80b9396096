/*
 * Holds a private copy of the server list. The first element is the current server. SetCurrent
 * moves a server to the front, and Next rotates the front entry to the back.
 */
using Privotec.MqApi;
using System.Collections.Generic;
using System.Linq;

namespace Privotec.WelnoLio
{
    public class ServerInfoCollection
    {
        List<ServerInfo> ListInfo = new List<ServerInfo>();
        public ServerInfoCollection(List<ServerInfo> infos)
        {
            foreach (ServerInfo info in infos)
            {
                // Copies each entry, so later changes to the caller's list or its objects do not
                // affect this collection.
                ListInfo.Add(new ServerInfo() { Ip=info.Ip,Port=info.Port,IsTestServer=info.IsTestServer });
            }
        }
        /// <summary>
        /// Matches on Ip and Port and returns the stored instance. With no match, it returns a new
        /// empty ServerInfo.
        /// </summary>
        public ServerInfo FindInfo(ServerInfo info)
        {
            foreach (var item in ListInfo)
            {
                if (item.Ip==info.Ip&&item.Port==info.Port)
                {
                    return item;
                }
            }
            return new ServerInfo();
        }
        public void SetCurrent(ServerInfo info)
        {
            if(ListInfo.Contains(info))
            {
                ListInfo.Remove(info);
                ListInfo.Insert(0, info);
            } 
        }
        public void SetCurrent(int index)
        {
            if (index>=0&&index<ListInfo.Count)
            {
                var info = ListInfo[index];
                ListInfo.Remove(info);
                ListInfo.Insert(0, info);
            }
        }
        /// <summary>
        /// Returns a copy of the front entry, or an empty ServerInfo when the list is empty.
        /// </summary>
        public ServerInfo Current()
        {
            ServerInfo info = new ServerInfo();
            if (ListInfo.Count>0)
            {
                info.Ip = ListInfo.First().Ip;
                info.Port = ListInfo.First().Port;
                info.IsTestServer = ListInfo.First().IsTestServer;
            }
           return info;
        }
        /// <summary>
        /// Moves the front entry to the end and returns the new front entry. On an empty list,
        /// First throws.
        /// </summary>
        public ServerInfo Next()
        {
            ServerInfo info = ListInfo.First();
            ListInfo.Remove(info);
            ListInfo.Add(info);
            return ListInfo.First();
        }
        public int Count()
        {
            return ListInfo.Count;
        }
    }
}
