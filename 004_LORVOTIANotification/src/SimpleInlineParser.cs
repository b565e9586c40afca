using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

/*
 *	This is a simple (and doesn't validate tags) mark-up language parser based on 
 *	Regular expressions patterns to seek instances of simple HTML-like tags in text.
 *
 *	Represents formatted text as a list of WPF Inline objects, which can then be used to fill the Inlines
 *	collection of a Textblock or Paragraph object.
 *
 *	Example:
 *	SimpleInlineParser p = new SimpleInlineParser();
 *	List<Inline> inlist = p.ParseText("This is <b>Bold</b> text.");
 *	this.MyTextBlock.Inlines.AddRange(inlist);
 *
 *	Allows defining a styles for links. The style must be of type collection of Setter or of type Setter.
 *	The Setter.Properties must be limited to properties supported by the Run object, such as FontWeight, Foreground,
 *	Background, etc...
 *
 *	Example:
 *
 *	<Window.Resources>
 *	  <Style TargetType="Run" x:Key="RunLink">
 *		<Setter Property="Foreground" Value="Blue" />
 *		<Setter Property="FontWeight" Value="Bold" />
 *		<Setter Property="TextDecorations" Value="Underline" />	
 *	   </Style>
 *	</Window.Resources>
 *
 *  SimpleInlineParser p = new SimpleInlineParser();
 *	p.LinkStyle = (Style)this.Resources["RunLink"];
 *	List<Inline> inlist = p.ParseText("This has a <link href='http://www.microsoft.com'>link</link>.");
 *
*/

namespace LORVOTIA.Notification
{
	/// <summary>
	/// SimpleInlineParser parses a string containing simple tags and outputs a List of Inline WPF objects to fill <see cref="TextBlock">TextBlock</see> and <see cref="Paragraph">Paragraph</see> controls.
	/// </summary>
	/// <remarks>
	///			Supported tags:							Example:
	///			--------------------------------------- ---------------------------------------
	///			<b> or <strong>							<strong>Bold</strong> ( <b>Bold</b> )
	///			<i>										<i>Italic</i>
	///			<u>										<u>Underline</u>
	///			<alert>									<alert>Something</alert>	(styles text in red)
	///			<link href='http://www.cnn.com'>		<link href='http://www.cnn.com'>CNN</link>
	/// </remarks>
	public class SimpleInlineParser
	{
		/// <summary>
		/// Event handler for link click events. The handler receives the link text in SimpleInlineParser.LinkEvenArgs.LinkText
		/// </summary>
		/// <example>
		///		SimpleInlineParser parser = new SimpleInlineParser();
		///		parser.LinkClicked += new SimpleInlineParser.LinkEventHandler(this.linkClicked);
		///		.
		///		.
		///		private void linkClicked(object o, SimpleInlineParser.LinkEventArgs e)
		///		{
		///			string hypertext = e.LinkText;
		///		}
		/// </example>
		public delegate void LinkEventHandler(object o, LinkEventArgs e);

		/// <summary>
		/// Defines the event arguments to a link clicked event
		/// </summary>
		public class LinkEventArgs : EventArgs
		{
			/// <summary>
			/// Hyperlink text
			/// </summary>
			public string LinkText = string.Empty;

			/// <summary>
			/// Create a LinkEventArgs object with the specified hyperlink text
			/// </summary>
			/// <param name="link_text">Hyperlink text</param>
			public LinkEventArgs(string link_text)
			{
				// ParseText passes the run's Tag here, which holds the href address, not the
				// visible link text.
				LinkText = link_text;
			}

			/// <summary>
			/// Creates a LinkEventArgs object with no hyperlink text
			/// </summary>
			public LinkEventArgs()
			{
			}
		}

		public enum __SnippetTypes
		{
			Text,
			Tag,
		}

		public enum __TagTypes
		{
			None,
			Start,
			End,
			LineBreak,
		}
		
		/// <summary>
		/// Values are single bits so ParseText2 can combine them; ParseText pushes them one at a
		/// time onto a stack.
		/// </summary>
		[Flags]
		public enum  __TextStyles
		{
			Normal	= (1 << 0),
			Bold	= (1 << 1),
			Italic	= (1 << 2),
			Underline = (1 << 3),
			Link	= (1 << 4),
			Alert	= (1 << 5),
			H1 = (1 << 6),
			H2 = (1 << 7),
			H3 = (1 << 8)
		}

		#region Support classes

		// Data structure to buid the tag list for the parser
		public class TagDefinition
		{
			/// <summary>
			/// TagName is the key that ParseText and ParseText2 switch on, so it must equal the
			/// case strings there exactly.
			/// </summary>
			public string TagName;
			public string Pattern;
			public __TagTypes TagType;

			public TagDefinition(string name, string pattern, __TagTypes tag_type)
			{
				TagName = name;
				Pattern = pattern;
				TagType = tag_type;
			}

		}

		// Data structure to pass match data between the GetNextTag and ParseText methods
		public class __MatchedTag
		{
			public TagDefinition Tag;
			public object Data;

			public __MatchedTag(TagDefinition tag, object data)
			{
				Tag = tag;
				Data = data;
			}
		}

		// Data Structure to pass snippet data between the ParseQueue and ParseText methods
		public class __Snippet
		{
			public __SnippetTypes SnippetType;
			public string PlainText = string.Empty;
			public __MatchedTag MatchedTag;

			public __Snippet(__SnippetTypes snippet_type, __MatchedTag tag=null, string plain_text="")
			{
				SnippetType = snippet_type;
				MatchedTag = tag;
				PlainText = plain_text;
			}
		}
		#endregion

		// Private members

		private List<TagDefinition> AllTags;

		public Style LinkStyle;

		#region Events exposed to users of the class
		/// <summary>
		/// Event fired by the parser when a LINK is clicked. Register a hander to get the link text as part of the event arguments.
		/// </summary>
		public event LinkEventHandler LinkClicked;
		#endregion Events exposed to users of the class
		
		/// <summary>
		/// Creates a SimpleInlineParser object
		/// </summary>
		public SimpleInlineParser()
		{
			AllTags = new List<TagDefinition>();

			// Build valid tag list
			AllTags.Add(new TagDefinition("<b>", @"^<\s*b\s*>", __TagTypes.Start));
			AllTags.Add(new TagDefinition("<strong>", @"^<\s*strong\s*>", __TagTypes.Start));
			AllTags.Add(new TagDefinition("<i>", @"^<\s*i\s*>", __TagTypes.Start));
			AllTags.Add(new TagDefinition("<u>", @"^<\s*u\s*>", __TagTypes.Start));
			// The address must be in single quotes with '>' straight after the closing quote, so
			// <link href="x"> or "<link href='x' >" match nothing and stay in the text. The lazy
			// group stops at the first "'>".
			AllTags.Add(new TagDefinition("<link>", @"^<\s*link\s*href\s*=\s*'(?<href>.*?)'>", __TagTypes.Start));	// link tag with import name, return URL in variable named 'href'
			AllTags.Add(new TagDefinition("<a>", @"^<\s*a\s*href\s*=\s*'(?<href>.*?)'>", __TagTypes.Start));		// Html link tag, return URL in variable named 'href'
			AllTags.Add(new TagDefinition("<alert>", @"^<\s*alert\s*>", __TagTypes.Start));
			AllTags.Add(new TagDefinition("<h1>", @"^<\s*h1\s*>", __TagTypes.Start));
			AllTags.Add(new TagDefinition("<h2>", @"^<\s*h2\s*>", __TagTypes.Start));
			AllTags.Add(new TagDefinition("<h3>", @"^<\s*h3\s*>", __TagTypes.Start));


			AllTags.Add(new TagDefinition("</b>", @"^<\s*/b\s*>", __TagTypes.End));
			AllTags.Add(new TagDefinition("</strong>", @"^<\s*/strong\s*>", __TagTypes.End));
			AllTags.Add(new TagDefinition("</i>", @"^<\s*/i\s*>", __TagTypes.End));
			AllTags.Add(new TagDefinition("</u>", @"^<\s*/u\s*>", __TagTypes.End));
			AllTags.Add(new TagDefinition("</link>", @"^<\s*/link\s*>", __TagTypes.End));
			AllTags.Add(new TagDefinition("</a>", @"^<\s*/a\s*>", __TagTypes.End));
			AllTags.Add(new TagDefinition("</alert>", @"^<\s*/alert\s*>", __TagTypes.End));
			AllTags.Add(new TagDefinition("</h1>", @"^<\s*/h1\s*>", __TagTypes.End));
			AllTags.Add(new TagDefinition("</h2>", @"^<\s*/h2\s*>", __TagTypes.End));
			AllTags.Add(new TagDefinition("</h3>", @"^<\s*/h3\s*>", __TagTypes.End));

			AllTags.Add(new TagDefinition("<br>", @"^<\s*br\s*>", __TagTypes.LineBreak));
			// This pattern allows no whitespace between '<' and '/', unlike the end tags above.
			AllTags.Add(new TagDefinition("</br>", @"^</\s*br\s*>", __TagTypes.LineBreak));	// not offcial tag, but will treat it like a line feed...
 
		}

		/// <summary>
		/// Privae function to call a Regular Expression match to find the next occurance of a tag in the text
		/// </summary>
		/// <param name="text">String to be searched</param>
		/// <param name="start_index">Start index for search</param>
		/// <param name="found_at">Position where a tag was found. A value of -1 is returned if no tag was found.</param>
		/// <param name="match_length">Length of the matched tag</param>
		/// <param name="verbose">Extra logging when true. false by default</param>
		/// <returns>Information about the matched tag</returns>
		private __MatchedTag GetNextTag(string text, int start_index, out int found_at, out int match_length, bool verbose = false)
		{
			if (verbose)
				System.Console.WriteLine("Started searching for tags from: " + start_index);


			__MatchedTag mt = null;
			found_at = -1;
			match_length = 0;

			int length = text.Length;
			bool is_found = false;
			do
			{
				// Find next possible tag start by locating a '<'. If found, see if it is a valid tag
				int tag_start = text.IndexOf('<', start_index);
				// IndexOf returns -1 when no '<' remains, which is below start_index because
				// callers never pass a negative start.
				if (tag_start < start_index)
					break;	// No more '<' left and no tags was found.

				// Every pattern is anchored with ^, so a tag only counts if it begins exactly at
				// this '<'. A '<' that starts no known tag is skipped and stays part of the
				// surrounding plain text, e.g. "a < b".
				string substring = text.Substring(tag_start);
				foreach (TagDefinition tag in AllTags)
				{
					// Matching ignores case, so "<B>" and "<Link href='x'>" are accepted.
					Match m = Regex.Match(substring, tag.Pattern, RegexOptions.IgnoreCase);
					if (m != null && m.Length > 0)
					{
						object mdata = null;
						if (tag.TagName == "<link>" || tag.TagName == "<a>")
						{
							mdata = m.Groups["href"].Value;
							// This line is written for every matched link, whether or not verbose
							// is set.
							System.Console.WriteLine("Got a link for " + (string)mdata);
						}

						mt = new __MatchedTag(tag, mdata);
						// Because of the ^ anchor m.Index is always 0, so found_at equals
						// tag_start.
						found_at = m.Index + tag_start;
						match_length = m.Length;
						is_found = true;
						
						if (verbose)
							System.Console.WriteLine("Found tag: " + tag.TagName + " at index " + found_at + " with length " + match_length);
						// The first definition in AllTags whose pattern matches wins. The patterns
						// do not overlap, because each name must be followed by whitespace and '>'
						// or by href, so "<b>" cannot match "<br>" and "<a>" cannot match
						// "<alert>".
						break;
					}
				}
				
				start_index = tag_start + 1;

				// Stops when the '<' just checked was the last character, leaving nothing more to
				// search.
				if (start_index >= length)
					break;
			} while (!is_found);

			return mt;
		}

		/// <summary>
		/// Function to split a marked up string into a queue of tags, tag data (hyperlinks) and plain text snippets.
		/// </summary>
		/// <param name="text">Marked-up string</param>
		/// <param name="verbose">Extra logging when true. false by default</param>
		/// <returns>Queue of snippets</returns>
		public Queue<__Snippet> ParseQueue(string text, bool verbose = false)
		{
			// For "This is <b>Bold</b> text." the queue holds Text "This is ", Tag <b>, Text
			// "Bold", Tag </b>, Text " text.".
			Queue<__Snippet> out_list = new Queue<__Snippet>();

			// A null text throws here; an empty text gives an empty queue.
			int length = text.Length;
			int start_index = 0;

			int found_at = -1;
			int match_length = 0;

			while (start_index < length)
			{
				// Look for the next tag/token
				__MatchedTag tag = GetNextTag(text, start_index, out found_at, out match_length, verbose);
				if (tag != null && found_at >= start_index)
				{
					if (found_at > start_index)
					{
						// There is some plain text between the last tag and this one.
						out_list.Enqueue(new __Snippet(__SnippetTypes.Text, null, text.Substring(start_index, found_at - start_index)));
					}

					out_list.Enqueue(new __Snippet(__SnippetTypes.Tag, tag));

					// Resumes right after the tag, so tag characters never appear in a text
					// snippet.
					start_index = found_at + match_length;
				}
				else
				{
					// No more tags found - return the remaining plain text
					if (start_index < length)
						out_list.Enqueue(new __Snippet(__SnippetTypes.Text, null, text.Substring(start_index)));
					break;
				}
			}

			return out_list;
		}

		/// <summary>
		/// Parses text with inline tags and create a List of WPF Inline objects ready to be used with TextBlock and Paragraph controls.
		/// </summary>
		/// <param name="text">String to be parsed. The string will be interpreted as formatted XML and any inline tags will be converted to appropriate WPF objects and style</param>
		/// <param name="verbose">When set to true, extra diagnostic messages will be logged while parsing is in progress</param>
		/// <returns>A List of Inline objects representing the formatted text</returns>
		/// <example>
		///		TextBlock tb = new TextBlock();
		///		SimpleInlineParser p = new SimpleInlineParser();
		///		List<Inline> inlist = p.ParseText("This is <b>Bold</b> and <i>Italics</i>.");
		///		tb.Inlines.AddRange(inlist);
		/// </example>
		public List<Inline> ParseText(string text, bool verbose = false)
		{
			List<Inline> inlines = new List<Inline>();

			// Each start tag pushes one style, and a run takes every style still on the stack, so
			// nesting combines styles: "<b><i>x</i></b>" is bold and italic.
			Stack<__TextStyles> styleStack = new Stack<__TextStyles>();
			Stack<string> linkStack = new Stack<string>();

			string linkText = string.Empty;

			Queue<__Snippet> queue = ParseQueue(text, verbose);
			while (queue.Count > 0)
			{
				__Snippet snippet = queue.Dequeue();

				if (snippet.SnippetType == __SnippetTypes.Tag && snippet.MatchedTag != null)
				{
					// Process a tag
					if(snippet.MatchedTag.Tag.TagType == __TagTypes.Start)
					{
						switch (snippet.MatchedTag.Tag.TagName)
						{
							case "<b>":
							case "<strong>":
								styleStack.Push(__TextStyles.Bold);
								break;
							case "<i>":
								styleStack.Push(__TextStyles.Italic);
								break;
							case "<u>":
								styleStack.Push(__TextStyles.Underline);
								break;
							case "<link>":
							case "<a>":
								styleStack.Push(__TextStyles.Link);
								object linkdata = snippet.MatchedTag.Data;
								if (linkdata != null && linkdata is string)
								{
									linkStack.Push((string)linkdata);
								}
								break;
							case "<alert>":
								styleStack.Push(__TextStyles.Alert);
								break;
							case "<h1>":
								styleStack.Push(__TextStyles.H1);
								break;
							case "<h2>":
								styleStack.Push(__TextStyles.H2);
								break;
							case "<h3>":
								styleStack.Push(__TextStyles.H3);
								break;
						}
					}
					else if(snippet.MatchedTag.Tag.TagType == __TagTypes.End)
					{
						switch (snippet.MatchedTag.Tag.TagName)
						{
							case "</b>":
							case "</strong>":
								// Pop off instances of underline and italics until we reach 
								// the bold style.
								while (styleStack.Count > 0 && styleStack.Contains(__TextStyles.Bold))
								{
									if (styleStack.Pop() == __TextStyles.Bold)
										break;
								}
								break;
							case "</i>":
								while (styleStack.Count > 0 && styleStack.Contains(__TextStyles.Italic))
								{
									if (styleStack.Pop() == __TextStyles.Italic)
										break;
								}
								break;
							case "</u>":
								while (styleStack.Count > 0 && styleStack.Contains(__TextStyles.Underline))
								{
									if (styleStack.Pop() == __TextStyles.Underline)
										break;
								}
								break;
							case "</link>":
							case "</a>":
								// Pop off instances of underline, bold and italics until 
								// we reach the hyperlink style marker
								while (styleStack.Count > 0 && styleStack.Contains(__TextStyles.Link))
								{
									if (styleStack.Pop() == __TextStyles.Link)
										break;
								}
								// Pop the address off the link stack
								if (linkStack.Count > 0)
									linkStack.Pop();
								break;
							case "</alert>":
								// Remove the alert style when this ends tag is found
								while (styleStack.Count > 0 && styleStack.Contains(__TextStyles.Alert))
								{
									if (styleStack.Pop() == __TextStyles.Alert)
										break;
								}
								break;
							case "</h1>":
								while (styleStack.Count > 0 && styleStack.Contains(__TextStyles.H1))
								{
									if (styleStack.Pop() == __TextStyles.H1)
										break;
								}
								break;
							case "</h2>":
								while (styleStack.Count > 0 && styleStack.Contains(__TextStyles.H2))
								{
									if (styleStack.Pop() == __TextStyles.H2)
										break;
								}
								break;
							case "</h3>":
								while (styleStack.Count > 0 && styleStack.Contains(__TextStyles.H3))
								{
									if (styleStack.Pop() == __TextStyles.H3)
										break;
								}
								break;
						}
					}
					if (snippet.MatchedTag.Tag.TagType == __TagTypes.LineBreak)
					{
						switch (snippet.MatchedTag.Tag.TagName)
						{
							case "<br>":
							case "</br>":
								inlines.Add(new LineBreak());
								break;
						}
					}
				}
				else
				{// Not a tag, just plain text
					Run run = new Run();
					// PlainText is never empty here, since ParseQueue only enqueues text with at
					// least one character.
					run.Text = snippet.PlainText;

					// Apply any text styles and indent levels to the *entire* run
					if (styleStack.Contains(__TextStyles.Bold))
						run.FontWeight = FontWeights.Bold;

					if (styleStack.Contains(__TextStyles.Italic))
						run.FontStyle = FontStyles.Italic;

					if (styleStack.Contains(__TextStyles.Underline))
						run.TextDecorations = TextDecorations.Underline;						
					
					if (styleStack.Contains(__TextStyles.Alert))
					{
						SolidColorBrush redbrush = new SolidColorBrush(Color.FromRgb(220, 20, 20));
						run.Foreground = redbrush;
					}

					if (styleStack.Contains(__TextStyles.H1))
					{
						run.FontSize = 20;
					}

					if (styleStack.Contains(__TextStyles.H2))
					{
						run.FontSize = 18;
					}

					// Heading sizes are checked from largest to smallest, so when headings are
					// nested the smaller one wins: "<h1><h3>x" gives size 16.
					if (styleStack.Contains(__TextStyles.H3))
					{
						run.FontSize = 16;
					}

					if (styleStack.Contains(__TextStyles.Link) && linkStack.Count > 0)
					{
						// Indicates if an hyperlink is present in styleStack and we've pushed an address onto linkStack
						linkText = linkStack.Peek().Trim();
						run.Tag = linkText;
						
						// The tooltip only appears when the address differs from the visible text,
						// e.g. "<link href='x'>x</link>" shows none.
						if (linkText != snippet.PlainText.Trim())
							run.ToolTip = linkText;

						run.Cursor = Cursors.Hand;
						// The style is assigned after FontWeight, FontStyle, Cursor and the other
						// local values. In WPF local values win over Style setters, so the style
						// only affects properties this run does not set itself. A style whose
						// TargetType is not Run is ignored.
						if (LinkStyle != null)
						{
							if(LinkStyle.TargetType == typeof(Run))
								run.Style = LinkStyle;
						}

						// The handler captures this parser, so the parser stays reachable for as
						// long as any generated link run does.
						run.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler((object o, System.Windows.Input.MouseButtonEventArgs e) =>
						{
							// Marks the click as handled so it does not bubble on to the
							// containing TextBlock or its parents.
							e.Handled = true;
							// The address is read from the clicked run's Tag and not from
							// linkText, because linkText is shared by the whole loop and holds
							// only the last link's value by the time anyone clicks.
							string link_text = (string)(o as Run).Tag;

							try
							{
								// Fire LinkClicked event if there are any subscribers, pass it the name of the link
								LinkEventHandler handler = LinkClicked;
								if (handler != null)
								{
									handler(this, new LinkEventArgs(link_text));
								}
						
							}
							catch (Exception exc)
							{ Notifier.ShowErrorMessage(exc.Message, "Link failed."); }
						});

					}

					inlines.Add(run);
				}
			}
			return inlines;
		}




		/// <summary>
		/// Tracks styles as bit flags instead of a stack. Only bold, italic, underline and links
		/// are handled; alert and heading tags are still consumed by ParseQueue but change nothing.
		/// An end tag clears its flag outright, so in "&lt;b&gt;&lt;b&gt;x&lt;/b&gt;y&lt;/b&gt;"
		/// the y is not bold.
		/// </summary>
		public List<Inline> ParseText2(string text, bool verbose = false)
		{
			List<Inline> inlines = new List<Inline>();

			// Normal is bit 1, not 0, so it is a real set bit here; it is never cleared and never
			// tested.
			__TextStyles textstyle = __TextStyles.Normal;

			string linkText = string.Empty;
			
			Queue<__Snippet> queue = ParseQueue(text, verbose);
			while (queue.Count > 0)
			{
				__Snippet snippet = queue.Dequeue();

				if (snippet.SnippetType == __SnippetTypes.Tag && snippet.MatchedTag != null)
				{
					// Process a tag
					if(snippet.MatchedTag.Tag.TagType == __TagTypes.Start)
					{
						switch (snippet.MatchedTag.Tag.TagName)
						{
							case "<b>":
							case "<strong>":
								textstyle |= __TextStyles.Bold;
								break;
							case "<i>":
								textstyle |= __TextStyles.Italic;
								break;
							case "<u>":
								textstyle |= __TextStyles.Underline;
								break;
							case "<link>":
							case "<a>":
								textstyle |= __TextStyles.Link;
								object linkdata = snippet.MatchedTag.Data;
								if (linkdata != null && linkdata is string)
								{
									// A nested link replaces the outer address, and its end tag
									// clears the address, so text after it inside the outer link
									// is no longer a link.
									linkText = (string)linkdata;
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
								textstyle &= ~__TextStyles.Bold;
								break;
							case "</i>":
								textstyle &= ~__TextStyles.Italic;
								break;
							case "</u>":
								textstyle &= ~__TextStyles.Underline;
								break;
							case "</link>":
							case "</a>":
								textstyle &= ~__TextStyles.Link;
								linkText = string.Empty;
								break;
						}
					}
					if (snippet.MatchedTag.Tag.TagType == __TagTypes.LineBreak)
					{
						switch (snippet.MatchedTag.Tag.TagName)
						{
							case "<br>":
							case "</br>":
								inlines.Add(new LineBreak());
								break;
						}
					}
				}
				else
				{// Not a tag, just plain text
					Run run = new Run();
					run.Text = snippet.PlainText;

					// Apply any text styles and indent levels to the *entire* run
					if ((textstyle & __TextStyles.Bold) != 0)
						run.FontWeight = FontWeights.Bold;

					if ((textstyle & __TextStyles.Italic) != 0)
						run.FontStyle = FontStyles.Italic;

					if ((textstyle & __TextStyles.Underline) != 0)
						run.TextDecorations = TextDecorations.Underline;
					
					// An empty href leaves linkText empty, so text in such a link gets no link
					// behaviour and no LinkStyle.
					if ((textstyle & __TextStyles.Link) != 0 && !string.IsNullOrEmpty(linkText))
					{
						run.Tag = linkText;
						
						if (linkText != snippet.PlainText.Trim())
							run.ToolTip = linkText;

						run.Cursor = Cursors.Hand;
						if (LinkStyle != null)
						{
							if(LinkStyle.TargetType == typeof(Run))
								run.Style = LinkStyle;
						}

						run.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler((object o, System.Windows.Input.MouseButtonEventArgs e) =>
						{
							e.Handled = true;
							string link_text = (string)(o as Run).Tag;

							try
							{
								// Fire LinkClicked event if there are any subscribers, pass it the name of the link
								LinkEventHandler handler = LinkClicked;
								if (handler != null)
								{
									handler(this, new LinkEventArgs(link_text));
								}
						
							}
							catch (Exception exc)
							{ Notifier.ShowErrorMessage(exc.Message, "Link failed."); }
						});

					}

					inlines.Add(run);
				}
			}
			return inlines;
		}

	}

}
