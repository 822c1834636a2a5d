/*
 * Parses an email's HTML body with HtmlAgilityPack and strips it down. One pass over the tree
 * collects nodes to delete and removes event-handler and script-URL attributes; the collected
 * nodes are then removed from last to first. When constructed with bFoundI true, it also remembers
 * the last node in document order whose text contains the display name. It then climbs from that
 * node to the root, removing it and the siblings after it at each level, so the text from that
 * point on is dropped. _deleteNodes is filled only by Sanitize and emptied only by the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using HtmlAgilityPack;

using Rebex.Mail;

namespace ServiceDesk.ProcessEmail
{
	public class HtmlSanitizer
	{
		/// <summary>
		/// Deletions are deferred until the walk ends, so the tree is never changed while it is
		/// being traversed.
		/// </summary>
		private List<HtmlNode> _deleteNodes;
		/// <summary>
		/// Each preorder match overwrites this field, so it ends as the last, deepest node
		/// containing the display name. It is null when bFoundIncident is false or nothing matches.
		/// </summary>
		private HtmlNode _SDEmailNode;
		/// <summary>
		/// simpleElements and validElements are searched with Array.BinarySearch, which needs them
		/// kept sorted under the default string comparison. An entry out of order can make lookups
		/// miss it and delete an allowed element.
		/// </summary>
		private static readonly string[] simpleElements = new string[]
        {
            "area","base","basefont","bgsound","br","col",
            "hr","img","input","li","link","meta",
            "option","p","param","plaintext","rt","wbr"
        };

		/// <summary>
		/// An element named in neither list is deleted; its children are kept unless its name is
		/// also in contentElements.
		/// </summary>
		private static readonly string[] validElements = new string[]
        {
            "a","abbr","acronym","address","b","bdo","big","blockquote",
            "body","button","caption","center","cite","code","colgroup",
            "comment","custom","dd","defaults","del","dfn","dir","div","dl","dt",
            "em","exclaimer:html_only","fieldset","font","h1","h2","h3","h4","h5","h6",
            "head","history","html","i","ins","isindex","kbd","label",
            "legend","listing","map","marquee","menu","namespace","nextid",
            "nobr","noframes","noscript","ol","optgroup",
            "page","popup","pre","q","ruby","rule","s","samp","select","small","span","strike","strong",
            "style","stylesheet","sub","sup","table","tbody","td","textarea","tfoot","th","thead","title","tr","tt","u","ul",
            "var","xml","xmp"
        };

		// Elements whose content is removed together with the element
		private static readonly string[] contentElements = new string[]
        {
            "applet","embed","iframe","object","script","style"
        };

		/// <summary>
		/// Attributes whose values are checked by IsScriptUrl.
		/// </summary>
		private static readonly string[] urlAttributes = new string[]
        {
            "action","background","dynsrc","formaction","href","lowsrc","src"
        };

		bool bFound = false;
		bool bFoundIncident;
		decimal PartitionId;
		MailMessage mailMsg;
		string emailDisplayName;

		public HtmlSanitizer(bool bFoundI, decimal partId, string DisplayName)
		{
			_deleteNodes = new List<HtmlNode>();
			bFound = false;
			bFoundIncident = bFoundI;
			PartitionId = partId;
			emailDisplayName = DisplayName;
		}

		public HtmlAgilityPack.HtmlDocument Sanitize(MailMessage mail)
		{
		    mailMsg = mail;
			string HtmlText = mail.BodyHtml;
			// A body that is only whitespace gives null rather than an empty document.
			if (HtmlText.Trim().Length < 1)
				return null;

			var document = new HtmlDocument();
			document.LoadHtml(HtmlText);
			SanitizeNode(document.DocumentNode);  // populate the list of nodes to delete
			// The list is in preorder, so walking it backwards removes descendants before their
			// ancestors.
			for (int i = _deleteNodes.Count - 1; i >= 0; i--)
			{
				HtmlNode node = (HtmlNode)_deleteNodes[i];
				// The second argument keeps the children, which move up to the parent. Example: in
				// <foo><b>x</b></foo> the <b>x</b> survives, while a <script> goes with all its
				// content.
				node.ParentNode.RemoveChild(node, Array.IndexOf(contentElements, node.Name.ToLower()) < 0); //save the child nodes of layout elements
			}

			try
			{
				// Begin cleaning up any rows after the SDEmail node
				if (_SDEmailNode != null)
				{
					bool bFDParent = false;
					bool bStripPrevRow = false;

					// Each pass handles one level, climbing from the matched node to the document
					// root.
					while (_SDEmailNode.ParentNode != null)
					{
						// The position of the current node among its parent's children, taken
						// before any removals at this level.
						int nodeChildIndex = _SDEmailNode.ParentNode.ChildNodes[_SDEmailNode];
						HtmlNode nextNode = _SDEmailNode.ParentNode;

						// Strip additional rows if the from doesn't contain any
						// From keywords.
						bool bCheckPrev = false;
						// At the top level (parent is #document) the node is removed only if other
						// top-level nodes exist and no from-keyword is found in it.
						if (_SDEmailNode.ParentNode.Name.Equals("#document") && !_SDEmailNode.Name.Equals("body") && !_SDEmailNode.Name.Equals("html"))
						{
							bFDParent = true;
							if (_SDEmailNode.ParentNode.HasChildNodes)
							{
								if (_SDEmailNode.ParentNode.ChildNodes.Count > 1)
								{
									bCheckPrev = true;
								}
							}
						}

						// bFDParent is true here either at the top level or on any pass after the
						// first.
						if (bFDParent)
						{
							// Clean up all the rows after the htmltext node
							for (int i = _SDEmailNode.ParentNode.ChildNodes.Count - 1; i > nodeChildIndex; i--)
							{
								// Removes only the siblings after the node; the node itself is
								// handled by the keyword check and bCheckPrev below.
								_SDEmailNode.ParentNode.RemoveChild(_SDEmailNode.ParentNode.ChildNodes[i]);
							}

							// If we're dealing with data that had a previous row to the sd email node
							// we need to rip out the from data.
							if (bStripPrevRow && nodeChildIndex - 1 >= 0)
							{
								// Check for replies to insert
								foreach (string keyword in Common.fromKeywords)
								{
									bool bFound = false;
									// Checks the node itself and then the sibling before it. On
									// the first hit, that sibling loses its child holding the
									// keyword and every child after it, or is removed whole if it
									// has no children.
									for (int i = nodeChildIndex; i >= (nodeChildIndex - 1); i--)
									{
										if (_SDEmailNode.ParentNode.ChildNodes[i].InnerText.Contains(keyword))
										{
											// A keyword inside the current node keeps it, by
											// cancelling the bCheckPrev removal below.
											if (i == nodeChildIndex)
												bCheckPrev = false;

											if (_SDEmailNode.ParentNode.ChildNodes[i].HasChildNodes)
											{
												for (int ii = 0; ii < _SDEmailNode.ParentNode.ChildNodes[i].ChildNodes.Count; ii++)
												{
													if (_SDEmailNode.ParentNode.ChildNodes[i].ChildNodes[ii].InnerText.Contains(keyword))
													{
														for (int ri = (_SDEmailNode.ParentNode.ChildNodes[i].ChildNodes.Count - 1); ri >= ii; ri--)
															_SDEmailNode.ParentNode.ChildNodes[i].RemoveChild(_SDEmailNode.ParentNode.ChildNodes[i].ChildNodes[ri]);

														bFound = true;
														break;
													}
												}
												if (bFound)
													break;
											}
											else
												_SDEmailNode.ParentNode.RemoveChild(_SDEmailNode.ParentNode.ChildNodes[i]);
											break;
										}
									}
								}
							}

							if (bCheckPrev)
							{
								// Reached when other nodes exist at this level and no keyword was
								// found in the node itself.
								_SDEmailNode.ParentNode.RemoveChild(_SDEmailNode);
							}
							bStripPrevRow = false;
						}
						else
						{
							int bodyIdx = -1;
							if (_SDEmailNode.Name.Equals("body") || _SDEmailNode.Name.Equals("html"))
							{
								// Finds the first child whose text holds the display name and
								// removes it and everything after it. If none matches, bodyIdx
								// stays -1 and no children are removed.
								for (int i = 0; i < _SDEmailNode.ChildNodes.Count; i++)
								{
									if (_SDEmailNode.ChildNodes[i].InnerText.Contains(emailDisplayName))
									{
										bodyIdx = i;
										break;
									}
								}
								if (bodyIdx != -1)
								{
									while (_SDEmailNode.ChildNodes.Count > bodyIdx)
									{
										_SDEmailNode.ChildNodes.RemoveAt(bodyIdx);
									}
								}
							}
							else
							{
								// Clean up all the rows after the htmltext node
								for (int i = _SDEmailNode.ParentNode.ChildNodes.Count - 1; i >= nodeChildIndex; i--)
								{
									// Unlike the top-level branch, the bound includes the node
									// itself, so it is removed along with every sibling after it.
									_SDEmailNode.ParentNode.RemoveChild(_SDEmailNode.ParentNode.ChildNodes[i]);
								}
							}
						}
						// Only the first pass can take the non-top-level branch, because every
						// later level goes through the top-level branch with the keyword check
						// enabled.
						bStripPrevRow = true;
						bFDParent = true;
						// The parent was captured before the removals above, which can detach the
						// current node.
						_SDEmailNode = nextNode;
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are logged and the partly trimmed document is still returned.
				global::ServiceDesk.Common.CommonFunctions.LogException(PartitionId, ex, "Error handling SDEmail");
			}

			return document;
		}

		private void SanitizeNode(HtmlNode node)
		{
			// The display-name test runs on every node type, so text nodes can also become the
			// match.
			if (bFoundIncident && !bFound && node.InnerText.Contains(emailDisplayName))
				_SDEmailNode = node;

			if (node.NodeType == HtmlNodeType.Element)
			{
				var name = node.Name.ToLower();
				// A base tag is deleted only when it has an href, because an href would change how
				// the email's relative URLs resolve.
				if (name == "base")
				{
					if (node.HasAttributes)
					{
						// Remove any base tags (dependent on the url of incoming email)
						for (int i = node.Attributes.Count - 1; i >= 0; i--)
						{
							HtmlAttribute attribute = node.Attributes[i];
							if (attribute.Name.Equals("href"))
							{
								_deleteNodes.Add(node);
								break;
							}
						}
					}
				}
				else if (name == "style")
				{
					// Style blocks carrying font definitions or font-family rules are dropped.
					// Because "style" is also in contentElements, the CSS text goes with them.
					if (node.InnerHtml.IndexOf("Font Definitions", StringComparison.InvariantCultureIgnoreCase) >= 0 ||
						node.InnerHtml.IndexOf("font-family", StringComparison.InvariantCultureIgnoreCase) >= 0)
					{
						_deleteNodes.Add(node);
					}
				}
				else if (Array.BinarySearch(simpleElements, name) < 0 && Array.BinarySearch(validElements, name) < 0)
				{
					// Names are compared lowercased, so <DIV> matches "div".
					_deleteNodes.Add(node);
				}
				else
				{
					if (node.HasAttributes)
					{
						// Remove any element carrying an xmlns attribute (Microsoft Office)
						for (int i = node.Attributes.Count - 1; i >= 0; i--)
						{
							// An allowed element with an xmlns attribute is deleted, but its
							// children are kept.
							HtmlAttribute attribute = node.Attributes[i];
							if (attribute.Name.Equals("xmlns"))
							{
								_deleteNodes.Add(node);
								break;
							}
						}
					}
				}

				// Runs on every element, including ones already queued for deletion whose children
				// will be kept.
				if (node.HasAttributes)
					RemoveScriptAttributes(node);
			}

			if (node.HasChildNodes)
			{
				// copy the list as it may be modified during enumeration
				node.ChildNodes.ToList().ForEach(SanitizeNode);
			}
		}

		/// <summary>
		/// Goes backwards so removing an attribute does not shift the indexes still to be visited.
		/// </summary>
		private static void RemoveScriptAttributes(HtmlNode node)
		{
			for (int i = node.Attributes.Count - 1; i >= 0; i--)
			{
				HtmlAttribute attribute = node.Attributes[i];
				string attrName = attribute.Name.ToLowerInvariant();
				// Every attribute starting with "on" goes (onclick, onload, onmouseover). A URL
				// attribute goes only if its value is a script URL: href="vbscript:x" is removed
				// and href="mailto:x" is kept.
				if (attrName.StartsWith("on", StringComparison.Ordinal) ||
					(Array.IndexOf(urlAttributes, attrName) >= 0 && IsScriptUrl(attribute.Value)))
				{
					attribute.Remove();
				}
			}
		}

		private static bool IsScriptUrl(string value)
		{
			if (string.IsNullOrEmpty(value))
				return false;

			// Entities and characters at or below space are removed first, so forms like
			// "java&#x09;script:" are still caught.
			string url = new string(HtmlEntity.DeEntitize(value).Where(c => c > ' ').ToArray()).ToLowerInvariant();
			// Both schemes are matched by ordinal comparison after lowercasing, so "JavaScript:"
			// is caught too.
			return url.StartsWith("javascript:", StringComparison.Ordinal) || url.StartsWith("vbscript:", StringComparison.Ordinal);
		}
	}
}
