/*
 * Walks the stored node stream with the inherited read loop and logs each start element, character
 * run and end element at info level, giving a readable text trace of the element structure.
 */
using ibex4.logging;
using ibex4.constants;

namespace ibex4.intermediateformat
{
    class Dumpiterator : FlowIterator
    {
        public Dumpiterator(FIntermediateFormat inter, long offset, FStorageLocation StorageLocation) : base(inter, offset, StorageLocation)
        {
        }

        public void dump()
        {
            // Holds only the name for the current log line; an end element's name comes from
            // getName, not from this variable.
            string tag_name = null;
            // Runs until read returns false; node types other than the three in the switch produce
            // no log line.
            while (this.read())
            {
                switch (this.getType())
                {
                    case ENodeType.start_element:
                        tag_name = this.getName();
                        Logger.getLogger().info("<" + tag_name + ">");
                        break;
                    case ENodeType.characters:
                        Logger.getLogger().info("chars:" + this.getCharacters());
                        break;
                    case ENodeType.end_element:
                        tag_name = this.getName();
                        Logger.getLogger().info("</" + tag_name + ">");
                        break;
                }
            }
        }
    }
}
