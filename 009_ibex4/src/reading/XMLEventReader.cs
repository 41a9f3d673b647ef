/*
 * Drives a pull iterator over one part of the intermediate format and dispatches its elements to
 * handlers looked up by element name. Subclasses choose the iterator, register handlers in
 * _eventMap, say which node ends reading and may take character data. A shared XMLContext stack
 * records open nodes: handled starts push through their handler, unhandled starts push a
 * placeholder, and each end element pops one, so pushes and pops stay paired. Reading stops at an
 * end element whose top-of-stack node the subclass reports as finished, or when the iterator runs
 * out.
 */
using ibex4.constants;
using ibex4.formattingobjects;
using ibex4.intermediateformat;
using ibex4.logical;
using ibex4.renderer;
using ibex4.xml;
using System.Collections;
using ibex4.collections;
using ibex4.logging;
using ibex4.utils.helpers;

namespace ibex4.reading
{
    /// <summary>
    /// One instance is reused for every start element, so attrs and context are overwritten each
    /// time, and a handler that keeps the event object itself sees later values.
    /// </summary>
    internal class XMLEvent
    {
        public ExtendedMap<string, string> attrs;
        public XMLContext context;
        public IFIterator iterator;
    }

    // Key = [string element name], Value = [XMLEventHandler].
    internal class XMLEventMap : ExtendedMap<object, object>
    {
    }

    internal abstract class XMLEventReader
    {
        protected XMLEventMap _eventMap = new XMLEventMap();
        protected abstract IFIterator getIterator(FIntermediateFormat iform);
        /// <summary>
        /// Checked at each end element against the node on top of the stack; returning true stops
        /// reading before that node is popped or its handler's OnEnd runs. The default never stops
        /// early.
        /// </summary>
        protected virtual bool finished(ObjectWithAttributes node)
        {
            return false;
        }

        /// <summary>
        /// Receives each run of character data; the default discards it.
        /// </summary>
        protected virtual void characters(FRenderingContext rc, XMLContext context, string text)
        {
        }

        /// <summary>
        /// The document is cast to FODocument_Implementation so handlers can reach it through the
        /// context; a null iterator means there is nothing to read.
        /// </summary>
        public void create(FRenderingContext rc)
        {
            XMLContext context = new XMLContext();
            context.document = (FODocument_Implementation)rc.getDocument();
            Stack objectStack = new Stack();

            FIntermediateFormat iform = rc.getIntermediateFormat();

            IFIterator iterator = getIterator(iform);
            if (iterator == null)
            {
                return;
            }
            context.current_itr = iterator;

            XMLEvent ev = new XMLEvent();
            ev.iterator = iterator;
            bool done = false;
            string namespace_uri = null;
            while (!done && iterator.read())
            {
                ENodeType nodeType = iterator.getType();
                XMLEventHandler handler = null;
                string name = iterator.getName();

                // Handlers are looked up only for elements in the FO or Ibex namespaces, so
                // elements in any other namespace take the unhandled path.
                if (nodeType == ENodeType.start_element || nodeType == ENodeType.end_element)
                {
                    namespace_uri = iterator.getNamespaceURI();
                    if (iform.getIsFONamespace(namespace_uri) || iform.getIsIbexNamespace(namespace_uri))
                    {
                        handler = (XMLEventHandler)_eventMap[name];
                    }
                }

                switch (nodeType)
                {
                    case ENodeType.start_element:
                        {
                            if (handler != null)
                            {
                                ev.attrs = iterator.getAttributes();
                                // Handlers always receive a map, which is empty when the element
                                // has no attributes.
                                if (ev.attrs == null)
                                {
                                    ev.attrs = new ExtendedMap<string, string>();
                                }

                                ev.context = context;
                                handler.OnStart(rc, ev);
                            }
                            else
                            {
                                if (!StringHelper.empty(namespace_uri))
                                {
                                    Logger.getLogger().info("unhandled element:" + namespace_uri + ":" + name);
                                }
                                else
                                {
                                    Logger.getLogger().info("unhandled element:" + name);
                                }
                                // A placeholder is pushed so the matching end element has
                                // something to pop and the stack stays paired.
                                context.push(new ObjectWithAttributes(rc));
                            }
                            break;
                        }

                    case ENodeType.end_element:
                        {
                            ObjectWithAttributes o = ev.context.peek();
                            if (finished(o))
                            {
                                done = true;
                            }
                            else
                            {
                                if (handler != null)
                                {
                                    handler.OnEnd(rc, context);
                                }
                                else
                                {
                                    context.pop();
                                }
                            }
                            break;
                        }

                    case ENodeType.characters:
                        {
                            string cdata = iterator.getCharacters();
                            // Character data is passed on whether or not its enclosing element has
                            // a handler.
                            characters(rc, context, cdata);
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// Base for per-element handlers; the default OnEnd pops one node, pairing with a single push
    /// in OnStart, so a handler that pushes a different number must override OnEnd.
    /// </summary>
    internal abstract class XMLEventHandler
    {
        public virtual void OnStart(FRenderingContext rc, XMLEvent ev)
        {
        }

        public virtual void OnEnd(FRenderingContext rc, XMLContext context)
        {
            context.pop();
        }
    }
}
