/*
 * Plain data holders for relation-and-target link pairs, plus an array wrapper.
 */
namespace Yummy.Types
{
    public class AtomLink
    {
        public string Rel { get; set; }
        public string Href { get; set; }
    }

    public class AtomLinkList
    {
        public AtomLink[] Links { get; set; }
    }
}
