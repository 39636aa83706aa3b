using System;
using System.Collections.Generic;
using System.Linq;
using AngleSharp;
using AngleSharp.Css;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using IText = AngleSharp.Dom.IText;

namespace IxroVo.Utilities.Html
{
    /// <summary>
    /// Provides the basic parsing functionality for parsing arbitrary HTML
    /// code and converting it to MAUI UI elements.
    /// </summary>
    public abstract class HtmlParser
    {
        /// <summary>
        /// Determines whether the default tag handlers will be
        /// registered on the first call to <see cref="RegisterHandler(HtmlTagHandler)"/> or
        /// <see cref="GetHandlers"/>.
        /// </summary>
        private readonly bool _registerDefaultHandlers;

        /// <summary>
        /// The handlers that provide this parser with the business logic
        /// allowing it to properly convert each HTML element into UI elements.
        /// </summary>
        private List<HtmlTagHandler> _handlers;

        /// <summary>
        /// Controls the configuration. The configuration manages behavior
        /// and options for parsing HTML.
        /// </summary>
        private IConfiguration _configuration;

        /// <summary>
        /// The browsing context. This is used to group document types together.
        /// </summary>
        private IBrowsingContext _browsingContext;

        /// <summary>
        /// The parser used to convert the HTML code to individual nodes.
        /// </summary>
        private IHtmlParser _htmlParser;

        /// <summary>
        /// The user registered handlers that tell the parser how to handle
        /// each HTML tag appropriately.
        /// </summary>
        private readonly List<HtmlTagHandler> _userHandlers = new List<HtmlTagHandler>();

        /// <summary>
        /// Creates a new instance of an <see cref="HtmlParser"/> that will
        /// register the default tag handlers.
        /// </summary>
        public HtmlParser()
            : this(true)
        {
        }

        /// <summary>
        /// Creates a new instance of an <see cref="HtmlParser"/>.
        /// </summary>
        /// <param name="registerDefaultHandlers">If set to <c>true</c> then the default tag handlers will be registered.</param>
        public HtmlParser(bool registerDefaultHandlers)
        {
            // Only recorded here; the default handlers are registered lazily on the first
            // GetHandlers call, so derived classes are fully constructed by the time the virtual
            // RegisterDefaultHandlers runs.
            _registerDefaultHandlers = registerDefaultHandlers;
        }

        /// <summary>
        /// Gets the generic <see cref="IHtmlParser"/> that will be used to parse
        /// the given HTML document.
        /// </summary>
        /// <returns>The HTML parser that will be used to convert the HTML source to node trees.</returns>
        protected IHtmlParser GetInternalParser()
        {
            // The configuration, browsing context and parser are created once on first use and
            // reused for every later parse by this instance.
            if (_configuration == null)
            {
                // WithCss adds the AngleSharp.Css services, so parsed elements carry style
                // information.
                _configuration = Configuration.Default.WithCss();
            }

            if (_browsingContext == null)
            {
                _browsingContext = BrowsingContext.New(_configuration);
            }

            if (_htmlParser == null)
            {
                _htmlParser = _browsingContext.GetService<IHtmlParser>();
            }

            return _htmlParser;
        }

        /// <summary>
        /// Gets the registered handlers that know how to convert an individual HTML
        /// tag to UI elements.
        /// </summary>
        /// <returns>The registered handlers.</returns>
        protected List<HtmlTagHandler> GetHandlers()
        {
            // Returning the cached list means RegisterDefaultHandlers runs at most once per parser
            // instance.
            if (_handlers != null)
            {
                return _handlers;
            }

            // The list must exist before RegisterDefaultHandlers runs, because its RegisterHandler
            // calls go back through GetHandlers and would otherwise recurse into creating it
            // again.
            _handlers = new List<HtmlTagHandler>();

            if (_registerDefaultHandlers)
            {
                RegisterDefaultHandlers();
            }

            return _handlers;
        }

        /// <summary>
        /// Gets the user registered handlers that know how to convert an individual HTML
        /// tag to UI elements.
        /// </summary>
        /// <returns>The user registered handlers.</returns>
        protected IReadOnlyList<HtmlTagHandler> GetUserHandlers()
        {
            return _userHandlers;
        }

        /// <summary>
        /// Registers the core set of tag handlers. This can be overridden in
        /// child classes to replace the default handlers. Remember to call the
        /// <c>base</c> method if you want to include the original handlers as well.
        /// </summary>
        protected virtual void RegisterDefaultHandlers()
        {
        }

        /// <summary>
        /// Registers an internal handler. This is a less secure handler type that
        /// is not recommended for use with user provided HTML content.
        /// </summary>
        /// <param name="handler">The handler to be registered.</param>
        protected virtual void RegisterHandler(HtmlTagHandler handler)
        {
            // Handlers are tried in registration order, so a handler registered earlier wins over
            // a later one that matches the same element.
            GetHandlers().Add(handler);
        }

        /// <summary>
        /// Registers a user handler. This is an HTML content type that is safe
        /// for handling HTML source from arbitrary end users. Only the tags
        /// that display content and don't modify other content are allowed.
        /// </summary>
        /// <param name="handler">The handler to be registered.</param>
        public void RegisterUserHandler(HtmlTagHandler handler)
        {
            _userHandlers.Add(handler);
        }

        /// <summary>
        /// Registers a collection of user handlers. This is an HTML content type that is safe
        /// for handling HTML source from arbitrary end users. Only the tags
        /// that display content and don't modify other content are allowed.
        /// </summary>
        /// <param name="handlers">The handlers to be registered.</param>
        public void RegisterUserHandlers( IEnumerable<HtmlTagHandler> handlers)
        {
            _userHandlers.AddRange( handlers );
        }

        /// <summary>
        /// Finds the internal or user registered handler to use for the
        /// given element.
        /// </summary>
        /// <param name="htmlElement">The element whose handler is extracted.</param>
        /// <returns>An instance of <see cref="HtmlTagHandler"/> or <c>null</c> if not found.</returns>
        protected HtmlTagHandler GetHandler(IHtmlElement htmlElement)
        {
            // User handlers are checked before internal ones, so a user handler overrides an
            // internal handler for the same tag. The base IsValidForElement returns true, so a
            // user handler that does not override it claims every element.
            foreach (var handler in _userHandlers)
            {
                if (handler.IsValidForElement(htmlElement))
                {
                    return handler;
                }
            }

            foreach (var handler in GetHandlers())
            {
                if (handler.IsValidForElement(htmlElement))
                {
                    return handler;
                }
            }

            // Returning null makes VisitNode skip the tag itself and still visit its children, so
            // unknown tags keep their text.
            return null;
        }

        /// <summary>
        /// Visits all the nodes and translates them into UI elements.
        /// </summary>
        /// <param name="nodes">The nodes that will be visited and processed.</param>
        /// <param name="context">The context that contains information about the parsing.</param>
        protected void VisitNodes(IEnumerable<INode> nodes, ParserContext context)
        {
            foreach (var node in nodes)
            {
                VisitNode(node, context);
            }
        }

        /// <summary>
        /// Visits a single node and translates it into UI elements.
        /// </summary>
        /// <param name="node">The node that will be visited and processed.</param>
        /// <param name="context">The context that contains information about the parsing.</param>
        protected void VisitNode(INode node, ParserContext context)
        {
            if (node is IHtmlElement element)
            {
                var handler = GetHandler(element);

                if (handler != null)
                {
                    // The state is pushed before BeforeChildren and popped after AfterChildren, so
                    // any state a handler changes applies only to that element and its
                    // descendants.
                    context.PushState();
                    handler.BeforeChildren(element, context);

                    // When a handler turns this off, the children are never visited here; the
                    // handler has to consume them itself, as ListTagHandler does.
                    if (handler.ShouldParseChildren)
                    {
                        VisitNodes(element.ChildNodes, context);
                    }

                    handler.AfterChildren(element, context);
                    context.PopState();
                }
                else
                {
                    VisitNodes(element.ChildNodes, context);
                }
            }
            else if (node is IText text)
            {
                // Nodes that are neither elements nor text, such as comments, are ignored.
                context.AppendText(ScrubDuplicateWhiteSpace(text.Text));
            }
        }

        /// <summary>
        /// Scrubs the whitespace of the text and returns a new value with
        /// duplicate whitespace removed. This replicates the behavior of HTML
        /// by only allowing a single whitespace between words.
        /// </summary>
        /// <param name="text">The original text.</param>
        /// <returns>A new string with the whitespace uniqified.</returns>
        public static string ScrubDuplicateWhiteSpace( string text )
        {
            // A List is used so that extra whitespace characters can be removed in place while
            // scanning.
            var chars = text.ToCharArray().ToList();

            for (int i = 0; i < chars.Count; i++)
            {
                if (char.IsWhiteSpace(chars[i]))
                {
                    // Any whitespace character, including tabs and newlines, becomes a plain
                    // space, and i moves past it so the loop below only removes the characters
                    // after it. Example: "a \t\n b" becomes "a b".
                    chars[i++] = ' ';

                    // Leading and trailing runs are collapsed to one space, not removed, so " a "
                    // stays " a ".
                    while (i < chars.Count && char.IsWhiteSpace(chars[i]))
                    {
                        chars.RemoveAt(i);
                    }
                }
            }

            return new string(chars.ToArray());
        }
    }
}
