/*
 * A list item pairing an ID with a name, plus a settable description and parent.
 */
namespace DalraTo.DataObjects
{
    public class ListEntry
    {
        public string Id { get; private set; }
        public string Name { get; private set; }
        
        public string Description { get; set; }
       
        public ListEntry Parent { get; set; }
        public string Area { get; private set; }
        public string Rent { get; private set; }

        public ListEntry(string id, string name)
        {
            Id = id;
            Name = name;
        }

        /// <summary>
        /// Returns Name, not Description, so text display shows the name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
