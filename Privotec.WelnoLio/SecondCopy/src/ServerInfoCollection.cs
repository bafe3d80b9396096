/*
 * Keeps server entries as a rotating queue whose front entry is the current server. The
 * constructor copies each entry and Current returns a copy of the front. SetCurrent moves a given
 * entry or index to the front, and Next rotates the front to the back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privotec.MqApi;

namespace Privotec.WelnoLio
{
    public class ServerInfoCollection
    {
        private List<ServerInfo> ListInfo = new List<ServerInfo>();
        public ServerInfoCollection(List<ServerInfo> infos)
        {
            foreach(var info in infos)
            {
                ListInfo.Add(new ServerInfo() { Ip = info.Ip, Port = info.Port, IsTestServer = info.IsTestServer });//拷贝一份，为了避免多次使用覆写
            }
        }
        /// <summary>
        /// 根据info找到当前对象列表里对应的对象，然后返回引用，如果找不到则返回新构造的对象
        /// 主要用于修改列表
        /// </summary>
        public ServerInfo FindInfo(ServerInfo info)
        {
            foreach (var c_info in ListInfo)
            {
                if (c_info.Ip == info.Ip && c_info.Port == info.Port)
                {
                    return c_info;
                }
            }
            // A server with no matching Ip and Port yields a new default entry rather than null.
            return new ServerInfo();
        }
        /// <summary>
        /// 将某个静态引用对象置顶，子集中引用的置顶
        /// </summary>
        public void SetCurrent(ServerInfo info)
        {
            // Contains uses ServerInfo's Equals, so passing the instance returned by FindInfo
            // guarantees a match; an entry that is not found leaves the order unchanged.
            if (ListInfo.Contains(info))
            {
                ListInfo.Remove(info);
                ListInfo.Insert(0, info);
            }
        }
        public void SetCurrent(int index)
        {
            if (index >= 0 && index < ListInfo.Count)
            {
                var info = ListInfo[index];
                ListInfo.Remove(info);
                ListInfo.Insert(0, info);
            }
        }
        /// <summary>
        /// 返回置顶引用的副本
        /// </summary>
        public ServerInfo Current()
        {
            // An empty list gives a default ServerInfo instead of an exception, and changing the
            // copy does not alter the list.
            ServerInfo result = new ServerInfo();
            if (ListInfo.Count > 0)
            {
                result.Ip = ListInfo.First().Ip;
                result.Port = ListInfo.First().Port;
                result.IsTestServer = ListInfo.First().IsTestServer;
            }
            return result;
        }
        public ServerInfo Next()
        {
            // First throws InvalidOperationException on an empty list. For [A, B, C] the list
            // becomes [B, C, A] and B is returned.
            var result = ListInfo.First();
            ListInfo.Remove(result);
            ListInfo.Add(result);
            return ListInfo.First();
        }
        public int Count()
        {
            return ListInfo.Count;
        }
    }
}
