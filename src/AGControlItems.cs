/*
 * Keeps the generate list: one record per item id, holding its file name, remark, destination and
 * flags. Records stay in the order they were added and can be read by 1-based position or by id.
 * Add updates the record of an id that is already present instead of adding a second one.
 */
using System.Collections.Generic;

namespace DORLERO
{
    // Item of the generate list
    public class AGControlItem
    {
        public string ItemId = string.Empty;
        public string ItemFn = string.Empty;
        public string ItemRemark = string.Empty;
        public string ItemDest = string.Empty;
        public bool ItemGen = false;
        public bool ItemSkipHeaderFooter = false;
        public bool ItemHasHeaderFooter = false;
        public bool ItemRtl = false;
    }

    // Generate list (index based on 1, in order of adding)
    [System.Reflection.DefaultMember("Item")]
    public class AGControlItems
    {
        /// <summary>
        /// Records stay in insertion order, which is the order Item(int) exposes; Add never moves a
        /// record that is already present.
        /// </summary>
        private List<AGControlItem> m_Items = new List<AGControlItem>();

        public int Count()
        {
            return m_Items.Count;
        }

        public AGControlItem Item(int Index)
        {
            // A position outside 1..Count, including 0 or a negative number, gives null instead of
            // throwing; with three items, Item(3) returns the third record and Item(4) returns
            // null.
            if (Index < 1 || Index > m_Items.Count) return null;
            return m_Items[Index - 1];
        }

        public AGControlItem Item(string Id)
        {
            // Ids are matched by case-sensitive ordinal equality and the first match is returned;
            // because Add keeps ids unique, at most one record can match.
            return m_Items.Find(i => i.ItemId == Id);
        }

        public bool ItemExist(string Id)
        {
            return Item(Id) != null;
        }

        public void Clear()
        {
            m_Items.Clear();
        }

        // Add item (update if exists)
        public void Add(string Id, string Fn, bool Gen, string Remark)
        {
            AGControlItem item = Item(Id);
            // A repeated id keeps its position and its destination, header/footer and rtl flags;
            // only the file name, gen flag and remark are overwritten.
            if (item == null)
            {
                item = new AGControlItem();
                item.ItemId = Id;
                m_Items.Add(item);
            }
            item.ItemFn = Fn;
            item.ItemGen = Gen;
            item.ItemRemark = Remark;
        }
    }
}
