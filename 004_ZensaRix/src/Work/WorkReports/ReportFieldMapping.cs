/*
 * Pairs a key and a fixed field name with a mapping text. Only the mapping can change after
 * construction, and each change is announced for binding.
 */
using Yummy.Types;

namespace ZensaRix.Work.WorkReports
{
    public class ReportFieldMapping<PK> : BindableBase, IFieldMapping
    {
        public ReportFieldMapping(PK key, string field, string mapping)
        {
            Key = key;
            Field = field;
            Mapping = mapping;
        }
        public PK Key { get; private set; }
        public string Field { get; private set; }
        private string mapping;
        public string Mapping
        {
            get { return mapping; }
            set
            {
                mapping = value;
                OnPropertyChanged("Mapping");
            }
        }

    }
}
