/*
 * RegDoc.DocType: a kind of client document (regdoc_types). A package is a type whose member
 * types name it in their package column; packages are grouped by SubGroup.
 */
using System.Collections.Generic;
using System.Linq;

namespace RegDoc
{
    public class DocType : Sql.IdObject<DocType>
    {
        public enum SubGroup { Registration = 0, Out = 1 }

        private static Dict_t all_ = null;
        private Dictionary<string, DocTypeField> fields_ = null;

        protected override string DBTable()
        {
            return "regdoc_types";
        }

        public static Dict_t All
        {
            get
            {
                if (all_ == null)
                {
                    Dict_t all = new Dict_t();
                    LoadDict(SqlMacros.QueryCommand("select * from regdoc_types order by sort, id", DBUtils.OpenConnection), all);
                    all_ = all;
                }
                return all_;
            }
        }

        /// <summary>
        /// Forgets the loaded types, so the next use reads them again.
        /// </summary>
        public static void Reset()
        {
            all_ = null;
        }

        public static DocType Get(uint id)
        {
            DocType t;
            return All.TryGetValue(id, out t) ? t : null;
        }

        public static IEnumerable<DocType> Packages(SubGroup subgroup)
        {
            return All.Values.Where(t => t.PackageId == 0 && t.Group == subgroup && t.Members.Any());
        }

        public string Code { get { return getString("code"); } }
        public string Title { get { return getString("title"); } }
        public SubGroup Group { get { return (SubGroup)getInt("subgroup"); } }
        public uint PackageId { get { return getUInt("package"); } }

        /// <summary>
        /// The types of the documents of this package.
        /// </summary>
        public IEnumerable<DocType> Members
        {
            get { return All.Values.Where(t => t.PackageId == Id); }
        }

        /// <summary>
        /// The fields of a document of this type, by name.
        /// </summary>
        public Dictionary<string, DocTypeField> FieldTypes
        {
            get
            {
                if (fields_ == null) fields_ = DocTypeField.Load(Code).Values.ToDictionary(f => f.Name);
                return fields_;
            }
        }

        public override string ToString()
        {
            return Title;
        }
    }

    /// <summary>
    /// A field of the documents of a type (regdoc_fields): its name, title, kind ("date" or
    /// "text") and whether a complete document must have it.
    /// </summary>
    public class DocTypeField : Sql.IdObject<DocTypeField>
    {
        protected override string DBTable()
        {
            return "regdoc_fields";
        }

        public DocTypeField() { }

        public DocTypeField(string name, string title, string type)
        {
            set("name", name);
            set("title", title);
            set("fieldtype", type);
        }

        public string Name { get { return getString("name"); } }
        public string Title { get { return getString("title"); } }
        public string Type { get { return getString("fieldtype"); } }
        public bool Required { get { return getBool("required"); } }

        public static Dict_t Load(string type)
        {
            Dict_t d = new Dict_t();
            LoadDict(SqlMacros.QueryCommand("select * from regdoc_fields where type = @t order by sort, id", DBUtils.OpenConnection).With("@t", type), d);
            return d;
        }

        public static bool Exists(string type)
        {
            return Load(type).Count > 0;
        }
    }

    /// <summary>
    /// A page of the native form of a type (regdoc_pages).
    /// </summary>
    public class PageForm : Sql.IdObject<PageForm>
    {
        protected override string DBTable()
        {
            return "regdoc_pages";
        }

        public int Page { get { return getInt("page"); } }
        public string Title { get { return getString("title"); } }

        public static PageForm[] Load(string type)
        {
            List_t l = new List_t();
            LoadList(SqlMacros.QueryCommand("select * from regdoc_pages where type = @t order by page", DBUtils.OpenConnection).With("@t", type), l);
            return l.ToArray();
        }
    }

    /// <summary>
    /// Which field of a type is shown on which page of its native form (regdoc_mappings).
    /// </summary>
    public class PageMapping : Sql.IdObject<PageMapping>
    {
        protected override string DBTable()
        {
            return "regdoc_mappings";
        }

        public int Page { get { return getInt("page"); } }
        public string Field { get { return getString("field"); } }

        public static PageMapping[] Load(string type)
        {
            List_t l = new List_t();
            LoadList(SqlMacros.QueryCommand("select * from regdoc_mappings where type = @t order by id", DBUtils.OpenConnection).With("@t", type), l);
            return l.ToArray();
        }
    }
}
