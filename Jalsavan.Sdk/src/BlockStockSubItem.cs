/*
 * Holds one block: an id, a name, an xn value and an ordered list of securities, plus flags
 * recording changes since the last ResetState. Apart from AddSecurity_by_xml, mutators that change
 * the list set IsSecuritiesChanged, and ReName and SetXn set IsNameChanged. A flag setter that
 * receives true publishes a BlockStockSubItemChangedArg carrying the block id on
 * DistributedEventBus.Instance, while false publishes nothing. Membership in the list follows
 * Security's own equality through IndexOf, whereas blocks compare with each other by id only.
 */
using Flight.Base;
using Privotec;
using Privotec.Core;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Jalsavan.Sdk
{
    public class BlockStockSubItem : IEquatable<BlockStockSubItem>, IComparable<BlockStockSubItem>
    {
        public List<Security> securities { get; set; } = new List<Security>();
        public string name { get; set; } = String.Empty;
        public string xn { get; set; } = String.Empty;
        public BlockStockSubItem(string blockName,int blockid)
        {

            this.name = blockName;
            this.id = blockid;
        }
        public bool Equals(BlockStockSubItem other)
        {
            return this.id == other.id;
        }

        private bool isNameChanged;
        public bool IsNameChanged
        {
            get => isNameChanged;
            set
            {
                isNameChanged = value;
                if (isNameChanged)
                {
                    RaiseBlockStockSubItemChangedEvent();
                }
            }
        }

        private void RaiseBlockStockSubItemChangedEvent()
        {
            var arg = new BlockStockSubItemChangedArg()
            {
                BlockId = id
            };
            DistributedEventBus.Instance.Publish(arg);
        }

        private bool isSecuritiesChanged;
        public bool IsSecuritiesChanged
        {
            get => isSecuritiesChanged;
            set
            {
                isSecuritiesChanged = value;
                if (isSecuritiesChanged)
                {
                    RaiseBlockStockSubItemChangedEvent();
                }
            }
        }
        public bool IsRemove { get; set; }

        public int id { get; set; }

        /// <summary>
        /// Clears all flags without publishing anything, since the setters only publish on true.
        /// </summary>
        public void ResetState()
        {
            IsNameChanged = false;
            IsSecuritiesChanged = false;
            IsRemove = false;
        }
        public bool AddSecurity(Security security)
        {
            // Appends only when absent; a duplicate returns false and raises no event.
            if (securities.IndexOf(security) < 0)
            {
                securities.Add(security);
                IsSecuritiesChanged = true;
                return true;
            }
            return false;
        }
        public bool DelSecurity(Security security)
        {
            if (securities.IndexOf(security) >= 0)
            {
                securities.Remove(security);
                IsSecuritiesChanged = true;
                return true;
            }
            return false;
        }
        public void RemoveAll()
        {
            // The event is raised before the list is emptied, and it is raised even if the list
            // was already empty.
            IsSecuritiesChanged = true;
            securities.Clear();
        }
        public void ReName(string newName)
        {
            name = newName;
            IsNameChanged = true;
        }
        /// <summary>
        /// Moves the given securities to the front in the caller's order, so [A,B,C,D] with [C,A]
        /// gives [C,A,B,D]. The caller's list is extended and then becomes this block's list, so
        /// both share one object. Items not yet in the block are added too.
        /// </summary>
        public bool ChangeSecurityToTop(List<Security> changesecurities)
        {
            foreach (var sec in changesecurities)
            {
                securities.Remove(sec);
            }
            changesecurities.AddRange(securities);
            securities = changesecurities;
            IsSecuritiesChanged = true;
            return true;
        }
        /// <summary>
        /// Moves the given securities to the end in the caller's order, so [A,B,C,D] with [A,C]
        /// gives [B,D,A,C]; the block keeps its own list object.
        /// </summary>
        public bool ChangeSecurityToDown(List<Security> changesecurities)
        {
            foreach (var sec in changesecurities)
            {
                securities.Remove(sec);
            }

            securities.AddRange(changesecurities);
            IsSecuritiesChanged = true;
            return true;
        }
        /// <summary>
        /// Puts code just after the target. Example: [A,B,C] moving A after B gives [B,A,C].
        /// </summary>
        public bool MoveSecurityAfter(Security taget, Security code)
        {
            if (securities.IndexOf(taget) < 0)
            {
                return false;
            }
            var index_to = securities.IndexOf(taget);
            if (securities.IndexOf(code) >= 0 && securities.IndexOf(code) < index_to) index_to--; // taking code out moves the target up
            securities.Remove(code);
            // The post-increment tests the adjusted target index and then points one past it.
            // Example: in [A,B,C], moving C after A finds target 0 with C not before it; removing
            // C gives [A,B], and inserting at 1 gives [A,C,B]. A code not yet in the list is
            // simply inserted.
            if (index_to++ >= 0)
            {
                if (index_to >= securities.Count)
                {
                    securities.Add(code);
                }
                else
                {
                    securities.Insert(index_to, code);
                }
                IsSecuritiesChanged = true;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Puts code just before the target. Example: [A,B,C] moving A before C gives [B,A,C].
        /// </summary>
        public bool MoveSecurityBefore(Security taget, Security code)
        {
            if (securities.IndexOf(taget) < 0)
            {
                return false;
            }
            var index_to = securities.IndexOf(taget);
            if (securities.IndexOf(code) >= 0 && securities.IndexOf(code) < index_to) index_to--; // taking code out moves the target up
            securities.Remove(code);
            // Inserting at the target's index places code in front of it. In [A,B,C], moving C
            // before A removes C to give [A,B], then inserts at 0 for [C,A,B].
            if (index_to >= 0)
            {
                if (index_to >= securities.Count)
                {
                    securities.Add(code);
                }
                else
                {
                    securities.Insert(index_to, code);
                }
                IsSecuritiesChanged = true;
                return true;
            }
            return false;
        }
        /// <summary>
        /// An xn change is flagged as a name change and publishes the same event.
        /// </summary>
        public void SetXn(string Xn)
        {
            xn = Xn;
            IsNameChanged = true;
        }
        /// <summary>
        /// Uses the same duplicate check as AddSecurity but leaves every flag untouched, so nothing
        /// is published.
        /// </summary>
        public bool AddSecurity_by_xml(Security security)
        {
            if (securities.IndexOf(security) < 0)
            {
                securities.Add(security);
                return true;
            }
            return false;
        }

        int IComparable<BlockStockSubItem>.CompareTo(BlockStockSubItem other)
        {
            return id.CompareTo(other.id);
        }

        public int Version { get; set; }

        public bool IsChanged => IsNameChanged || IsSecuritiesChanged || IsRemove;
    }
}
