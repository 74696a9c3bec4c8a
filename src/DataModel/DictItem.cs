/*
 * DataModel.DictItem: an entry of a code list (id and name), and the look-ups in such a list.
 */
using System.Linq;

namespace DataModel
{
    public class DictItem : CMN.DBItem<DictItem>
    {
        public string Name
        {
            get { return getString("name"); }
        }

        /// <summary>
        /// An entry that is not read from the database.
        /// </summary>
        public static DictItem Special(uint id, string name)
        {
            DictItem i = new DictItem();
            i.id_ = id;
            i.set("name", name);
            return i;
        }

        public static DictItem FindItem(uint id, List_t list)
        {
            return list.FirstOrDefault(i => i.Id == id);
        }

        public static string FindName(uint id, List_t list)
        {
            DictItem i = FindItem(id, list);
            return i == null ? "" : i.Name;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
