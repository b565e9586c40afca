/*
 * Turns a string marked up with a small HTML-like tag set (b, i, u, a or link with a single-quoted
 * href, br) into a list of WPF Inline objects. GetNextTag finds the next recognised tag by trying
 * each anchored pattern in AllTags at each '<'. ParseQueue uses it to split the input into an
 * ordered queue of text and tag snippets. ParseText or ParseText2 then replays that queue,
 * tracking the open styles and emitting one Run per text snippet and one LineBreak per br tag.
 * Runs inside a link get the href in Tag, a hand cursor, the optional LinkStyle and a click
 * handler that raises LinkClicked.
 */
using System;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows;
using System.Text.RegularExpressions;

namespace LORVOTIA.WPF.Helpers
{
    /// <summary>
    /// An instance holds only the tag table, LinkStyle and the click subscribers; each parse call
    /// keeps its style state in locals.
    /// </summary>
    public class SimpleInlineParser
    {
        /// <summary>
        /// Carries the href stored in the clicked Run's Tag.
        /// </summary>
        public class LinkEventArgs : EventArgs
        {
            public string LinkText = string.Empty;

            public LinkEventArgs() { }
            public LinkEventArgs(string link_text) {LinkText = link_text; }
        }

        public delegate void LinkEventHandler(object o, LinkEventArgs e);
        private LinkEventHandler link_clicked;
        /// <summary>
        /// Raised with the parser as sender by the click handlers that ParseText and ParseText2
        /// attach to link runs.
        /// </summary>
        public event LinkEventHandler LinkClicked
        {
            add { this.link_clicked += value; }
            remove { this.link_clicked -= value; }
        }

        /// <summary>
        /// Start tags open a style, End tags close one, LineBreak tags emit a LineBreak; no entry
        /// in AllTags uses None.
        /// </summary>
        public enum __TagTypes
        {
            None = 0,
            Start,
            End,
            LineBreak,
        };

        public enum __SnippetTypes
        {
            Text = 0,
            Tag,
        };

        /// <summary>
        /// Normal is 0x01 rather than 0, so in ParseText2 it stays set and is never tested;
        /// ParseText pushes these values one at a time onto a stack instead of combining them.
        /// </summary>
        [Flags]
        public enum __TextStyles
        {
            Normal = 0x01,
            Bold = 0x02,
            Italic = 0x04,
            Underline = 0x08,
            Link = 0x10,
        };

        /// <summary>
        /// TagName is the key the switches in ParseText and ParseText2 match on, so it must equal
        /// their case labels exactly; Pattern is anchored with ^ and is applied to the text
        /// starting at a '&lt;'.
        /// </summary>
        public class __Tag
        {
            public string TagName;
            public string Pattern;
            public __TagTypes TagType;

            public __Tag(string name, string pattern, __TagTypes tag_type) {
                TagName = name; Pattern = pattern; TagType = tag_type;
            }
        };

        public class __MatchedTag
        {
            public __Tag Tag;
            /// <summary>
            /// The href string for &lt;link&gt; and &lt;a&gt; matches, null for every other tag.
            /// </summary>
            public object Data;

            public __MatchedTag(__Tag tag, object data) {
                Tag = tag; Data = data;
            }
        };

        /// <summary>
        /// Either text (PlainText set, MatchedTag null) or a tag (MatchedTag set, PlainText empty).
        /// </summary>
        public class __Snippet
        {
            public __SnippetTypes SnippetType;
            public __MatchedTag MatchedTag;
            public string PlainText = string.Empty;

            public __Snippet(__SnippetTypes snippet_type, __MatchedTag tag = null, string plain_text = "")
            {
                SnippetType = snippet_type; MatchedTag = tag; PlainText = plain_text;
            }
        };

        /// <summary>
        /// Applied to link runs only when its TargetType is Run; null or a style for another type
        /// leaves the default look.
        /// </summary>
        public System.Windows.Style LinkStyle;

        public SimpleInlineParser()
        {
            // GetNextTag tries these in list order and takes the first pattern that matches, so
            // the order decides ties.
            AllTags = new List<__Tag>();

            AllTags.Add(new __Tag("<b>", @"^<\s*b\s*>", __TagTypes.Start));
            AllTags.Add(new __Tag("<i>", @"^<\s*i\s*>", __TagTypes.Start));
            AllTags.Add(new __Tag("<u>", @"^<\s*u\s*>", __TagTypes.Start));
            // The href is captured lazily up to the first "'>", so it must be single-quoted with
            // '>' right after the quote and no other attribute before href; "<a href='x'>" gives
            // href "x", while a double-quoted href matches nothing and stays as text.
            AllTags.Add(new __Tag("<link>", @"^<\s*link\s*href\s*=\s*'(?<href>.*?)'>", __TagTypes.Start));
            AllTags.Add(new __Tag("<a>", @"^<\s*a\s*href\s*=\s*'(?<href>.*?)'>", __TagTypes.Start));
            AllTags.Add(new __Tag("</b>", @"^<\s*/b\s*>", __TagTypes.End));
            AllTags.Add(new __Tag("</i>", @"^<\s*/i\s*>", __TagTypes.End));
            AllTags.Add(new __Tag("</u>", @"^<\s*/u\s*>", __TagTypes.End));
            AllTags.Add(new __Tag("</link>", @"^<\s*/link\s*>", __TagTypes.End));
            AllTags.Add(new __Tag("</a>", @"^<\s*/a\s*>", __TagTypes.End));
            AllTags.Add(new __Tag("<br>", @"^<\s*br\s*>", __TagTypes.LineBreak));
            // A "</br>" is treated exactly like "<br>".
            AllTags.Add(new __Tag("</br>", @"^</\s*br\s*>", __TagTypes.LineBreak));
        }


        List<__Tag> AllTags;

        /// <summary>
        /// Returns the first recognised tag at or after start_index, with found_at as its absolute
        /// position and match_length as its length, or null with found_at -1 when there is none. A
        /// '&lt;' that starts no known tag is skipped and stays part of the text: in "1 &lt; 2
        /// &lt;b&gt;" the '&lt;' at 2 matches nothing and the one at 6 yields &lt;b&gt;.
        /// </summary>
        private __MatchedTag GetNextTag(string text, int start_index, out int found_at, out int match_length, bool verbose = false)
        {
            if(verbose) Console.WriteLine("Started searching for tags from: " + start_index);

            __MatchedTag mtag = null;

            found_at = -1;
            match_length = 0;

            int n = text.Length;
            bool found = false;

            for (; ; )
            {
                int open_pos = text.IndexOf('<', start_index);

                // IndexOf returns -1 when no '<' remains, which is below start_index.
                if(open_pos < start_index) break;

                // substring from <
                string substr = text.Substring(open_pos);

                foreach (__Tag tag in AllTags)
                {
                    var m = Regex.Match(substr, tag.Pattern, RegexOptions.IgnoreCase);

                    if (m != null && m.Length > 0)
                    {
                        object data = null;

                        if ((tag.TagName == "<link>" || tag.TagName == "<a>"))
                        {
                            string href = m.Groups["href"].Value;
                            Console.WriteLine("Got a link for " + href);

                            data = href;
                        }

                        mtag = new __MatchedTag(tag, data);
                        // Because the pattern is anchored, m.Index is 0 and found_at equals
                        // open_pos.
                        found_at = m.Index + open_pos;
                        match_length = m.Length;

                        found = true;

                        if (verbose)
                        {
                            Console.WriteLine("Found tag: " + tag.TagName + " at index " + found_at + 
                                " with length " + match_length);

                            break;
                        }

                        break;
                    }
                }

                // The search moves past this '<' before testing found, so a '<' as the last
                // character ends the loop even without a match.
                start_index = open_pos + 1;
                if (start_index >= n) break;

                if (found) break;
            }

            return mtag;
        }

        /// <summary>
        /// Splits text into alternating text and tag snippets in source order. For
        /// "a&lt;b&gt;x&lt;/b&gt;" it yields Text "a", Tag &lt;b&gt;, Text "x", Tag &lt;/b&gt;. An
        /// empty string gives an empty queue and a null string throws at text.Length. Text snippets
        /// are never empty, because text is enqueued only when found_at &gt; start_pos or start_pos
        /// &lt; n.
        /// </summary>
        public Queue<__Snippet> ParseQueue(string text, bool verbose = false)
        {
            Queue<__Snippet> queue = new Queue<__Snippet>();

            int n = text.Length;

            int start_pos = 0;

            int found_at = -1;
            int match_length = 0;

            for (; ; )
            {
                var tag = GetNextTag(text, start_pos, out found_at, out match_length, verbose);

                //if tag is null or not found then post the entire remaining text and break
                if(tag != null && found_at >= start_pos)
                {
                    //if not found immediately
                    if (found_at > start_pos)
                    {
                        queue.Enqueue(new __Snippet(__SnippetTypes.Text, null, text.Substring(start_pos, found_at - start_pos)));
                    }

                    queue.Enqueue(new __Snippet(__SnippetTypes.Tag, tag));

                    // Resume right after the tag; when it ends the string, the check below adds
                    // nothing and the loop stops.
                    start_pos = found_at + match_length;

                    if (start_pos < n) continue;
                }

                // Reached when no further tag exists; the rest of the string becomes one text
                // snippet.
                if (start_pos < n)
                {
                    queue.Enqueue(new __Snippet(__SnippetTypes.Text, null, text.Substring(start_pos)));
                }

                break;
            }

            return queue;
        }


        /// <summary>
        /// Builds inlines using stacks, so repeated tags nest: "&lt;b&gt;&lt;b&gt;x&lt;/b&gt;y"
        /// leaves y bold because one Bold is still open. Tags never closed stay in effect to the
        /// end, and a closing tag with no matching open entry changes nothing.
        /// </summary>
        public List<Inline> ParseText(string text, bool verbose = false)
        {
            List<Inline> inlines = new List<Inline>();

            Stack<__TextStyles> style_stack = new Stack<__TextStyles>();
            Stack<string> link_text_stack = new Stack<string>();

            var queue = ParseQueue(text, verbose);

            while(queue.Count > 0)
            {
                var snippet = queue.Dequeue();

                if (snippet.SnippetType == __SnippetTypes.Tag && snippet.MatchedTag != null)
                {
                    if(snippet.MatchedTag.Tag.TagType == __TagTypes.Start)
                    {
                        switch (snippet.MatchedTag.Tag.TagName)
                        {
                            case "<b>":
                            case "<strong>":
                                style_stack.Push(__TextStyles.Bold);

                                break;

                            case "<i>":
                                style_stack.Push(__TextStyles.Italic);

                                break;

                            case "<u>":
                                style_stack.Push(__TextStyles.Underline);

                                break;

                            case "<link>":
                            case "<a>":

                                style_stack.Push(__TextStyles.Link);

                                var data = snippet.MatchedTag.Data;

                                if (data != null && data is string)
                                {
                                    link_text_stack.Push((string)data);
                                }

                                break;
                        }
                    }
                    else if(snippet.MatchedTag.Tag.TagType == __TagTypes.End)
                    {
                        switch (snippet.MatchedTag.Tag.TagName)
                        {
                            case "</b>":
                            case "</strong>":
                                // Pops down to and including the most recent Bold, also dropping
                                // anything opened after it: with "<b><i>x</b>y", the </b> removes
                                // Italic and Bold, so y is plain.
                                while (style_stack.Count > 0 && style_stack.Contains(__TextStyles.Bold))
                                {
                                    if (style_stack.Pop() == __TextStyles.Bold) break;
                                }

                                break;

                            case "</i>":
                                while (style_stack.Count > 0 && style_stack.Contains(__TextStyles.Italic))
                                {
                                    if (style_stack.Pop() == __TextStyles.Italic) break;
                                }

                                break;

                            case "</u>":
                                while (style_stack.Count > 0 && style_stack.Contains(__TextStyles.Underline))
                                {
                                    if (style_stack.Pop() == __TextStyles.Underline) break;
                                }

                                break;

                            case "</link>":
                            case "</a>":
                                while (style_stack.Count > 0 && style_stack.Contains(__TextStyles.Link))
                                {
                                    if (style_stack.Pop() == __TextStyles.Link) break;
                                }

                                // The href stack is popped on any closing link tag, independently
                                // of the style stack.
                                if (link_text_stack.Count > 0)
                                {
                                    link_text_stack.Pop();
                                }

                                break;
                        }
                    }
                    else if(snippet.MatchedTag.Tag.TagType == __TagTypes.LineBreak)
                    {
                        switch(snippet.MatchedTag.Tag.TagName)
                        {
                            case "<br>":
                            // Line breaks carry no style and are added whatever styles are open.
                            case "</br>": inlines.Add(new LineBreak()); break;
                        }
                    }

                    continue;
                }
                else
                {
                    // A style applies if at least one matching entry is anywhere on the stack.
                    var run = new Run { Text = snippet.PlainText };

                    if (style_stack.Contains(__TextStyles.Bold)) 
                        run.FontWeight = FontWeights.Bold;

                    if (style_stack.Contains(__TextStyles.Italic))
                        run.FontStyle = FontStyles.Italic;

                    if (style_stack.Contains(__TextStyles.Underline))
                        run.TextDecorations = TextDecorations.Underline;

                    if (style_stack.Contains(__TextStyles.Link) && link_text_stack.Count > 0)
                    {
                        // The innermost open link's href is used, trimmed; an empty href still
                        // makes a link whose Tag is "".
                        string href = link_text_stack.Peek().Trim();
                        run.Tag = href;

                        // The tooltip is shown only when the visible text differs from the href,
                        // so "<a href='x'>x</a>" gets none.
                        if (href != snippet.PlainText.Trim())
                            run.ToolTip = run.Tag;

                        run.Cursor = Cursors.Hand;

                        if (LinkStyle != null)
                        {
                            if (LinkStyle.TargetType == typeof(Run))
                            {
                                run.Style = LinkStyle;
                            }
                        }

                        // The handler reads the href from the sender's Tag and marks the event
                        // handled so it does not bubble on; any exception thrown by a subscriber
                        // is caught and discarded.
                        run.MouseLeftButtonDown += (o, e) =>
                        {
                            e.Handled = true;
                            String link_text = (string)(o as Run).Tag;

                            try
                            {
                                if (link_clicked != null)
                                {
                                    link_clicked(this, new LinkEventArgs(link_text));
                                }
                            }
                            catch
                            {

                            }
                        };
                    }

                    inlines.Add(run);
                }   
            }

            return inlines;
        }




        /// <summary>
        /// Same output as ParseText but with one flag set and one current href, so tags do not
        /// nest: in "&lt;b&gt;&lt;b&gt;x&lt;/b&gt;y" the single &lt;/b&gt; clears Bold and y is
        /// plain, and closing a tag affects only its own style.
        /// </summary>
        public List<Inline> ParseText2(string text, bool verbose = false)
        {
            List<Inline> inlines = new List<Inline>();

            __TextStyles style = __TextStyles.Normal;
            string link_text = string.Empty;

            var queue = ParseQueue(text, verbose);

            while (queue.Count > 0)
            {
                var snippet = queue.Dequeue();

                if (snippet.SnippetType == __SnippetTypes.Tag && snippet.MatchedTag != null)
                {
                    if (snippet.MatchedTag.Tag.TagType == __TagTypes.Start)
                    {
                        switch (snippet.MatchedTag.Tag.TagName)
                        {
                            case "<b>":
                            case "<strong>":
                                style |= __TextStyles.Bold;

                                break;

                            case "<i>":
                                style |= __TextStyles.Italic;

                                break;

                            case "<u>":
                                style |= __TextStyles.Underline;

                                break;

                            case "<link>":
                            case "<a>":

                                style |= __TextStyles.Link;

                                var data = snippet.MatchedTag.Data;

                                if (data != null && data is string)
                                {
                                    // A nested link replaces the current href, and its closing tag
                                    // clears it, so text after it inside the outer link is no
                                    // longer a link.
                                    link_text = (string)data;
                                }

                                break;
                        }
                    }
                    else if (snippet.MatchedTag.Tag.TagType == __TagTypes.End)
                    {
                        switch (snippet.MatchedTag.Tag.TagName)
                        {
                            case "</b>":
                            case "</strong>":
                                style &= ~__TextStyles.Bold;

                                break;

                            case "</i>":
                                style &= ~__TextStyles.Italic;

                                break;

                            case "</u>":
                                style &= ~__TextStyles.Underline;

                                break;

                            case "</link>":
                            case "</a>":
                                style &= ~__TextStyles.Link;
                                // Clearing the href makes later text inside any still-open link
                                // render as plain text, since the check below requires a non-empty
                                // href.
                                link_text = string.Empty;

                                break;
                        }
                    }
                    else if (snippet.MatchedTag.Tag.TagType == __TagTypes.LineBreak)
                    {
                        switch (snippet.MatchedTag.Tag.TagName)
                        {
                            case "<br>":
                            case "</br>": inlines.Add(new LineBreak()); break;
                        }
                    }

                    continue;
                }
                else
                {
                    var run = new Run { Text = snippet.PlainText };

                    if ((style & __TextStyles.Bold) != 0)
                        run.FontWeight = FontWeights.Bold;

                    if ((style & __TextStyles.Italic) != 0)
                        run.FontStyle = FontStyles.Italic;

                    if ((style & __TextStyles.Underline) != 0)
                        run.TextDecorations = TextDecorations.Underline;

                    // An empty href never yields a link here, and unlike ParseText the href is
                    // stored untrimmed.
                    if ((style & __TextStyles.Link) != 0 && !string.IsNullOrEmpty(link_text))
                    {
                        run.Tag = link_text;

                        if (link_text != snippet.PlainText.Trim())
                            run.ToolTip = run.Tag;

                        run.Cursor = Cursors.Hand;

                        if (LinkStyle != null)
                        {
                            if (LinkStyle.TargetType == typeof(Run))
                            {
                                run.Style = LinkStyle;
                            }
                        }

                        // Same handling as in ParseText: reads the href from the sender's Tag,
                        // marks the event handled and discards subscriber exceptions.
                        run.MouseLeftButtonDown += (o, e) =>
                        {
                            e.Handled = true;
                            String clicked_link = (string)(o as Run).Tag;

                            try
                            {
                                if (link_clicked != null)
                                {
                                    link_clicked(this, new LinkEventArgs(clicked_link));
                                }
                            }
                            catch
                            {

                            }
                        };
                    }

                    inlines.Add(run);
                }
            }

            return inlines;
        }
    }
}
