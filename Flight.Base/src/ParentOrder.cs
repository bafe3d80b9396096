/*
 * Groups child orders under one parent: each new instance gets a fresh GUID, formatted by
 * RuntimeHelper.D(), as its ParentOrderID, and holds a string-to-string map of child order IDs
 * that a caller can also replace outright.
 */
using System;
using System.Collections.Generic;

namespace Flight.Base
{
    public class ParentOrder
    {
        private Dictionary<string, string> _ChildOrderIDs = new Dictionary<string, string>();

        private string _ParentOrderID = Guid.NewGuid().ToString(RuntimeHelper.D());
        public string ParentOrderID { get { return _ParentOrderID; } set { _ParentOrderID = value; } }

        private string _GroupID;
        public string GroupID { get { return _GroupID; } set { _GroupID = value; } }

        public Dictionary<string, string> ChildOrderIDs { get { return _ChildOrderIDs; } set { _ChildOrderIDs = value; } }

        public ParentOrder()
        {
        }
    }
}
