/*
 * Rewrites a tokenized filter expression without parentheses by distributing operators over
 * grouped terms. Each pass of Process compresses runs of ANDed elements and finds a group with no
 * open paren inside it. It then either strips paren pairs that only wrap that group, or
 * distributes the operator beside the group over the group's elements. Compressed and joined
 * tokens are expanded back before returning. The helpers edit the same ArrayList in place, so the
 * indices they pass between them must match its current layout.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.IO;

namespace Sage.Data.CRE
{
	internal sealed class ParenRemover
	{
		private StreamWriter _writer;

		enum DIRECTION
		{
			BACK = 0,
			FORWARD = 1
		}

		public void BeginDebug(string debugfile)
		{
			_writer = new StreamWriter(File.Create(debugfile));
		}

		public void EndDebug()
		{
			_writer.Close();
		}

		public ArrayList Process(string filters)
		{
			ArrayList tokenList = Tokenizer.Tokenize(filters);
			Validator validate = new Validator();
			if (!validate.Validate(tokenList))
				throw new Exception("Invalid filters - unable to validate.");

			tokenList = Process(tokenList);
			return tokenList;
		}

		public ArrayList Process(ArrayList list)
		{
			bool done = false;

			DisplayList("First Crack", list);

			while (!done)
			{
				list = JoinAllAnds(list);
				DisplayList("After joining ands", list);

				done = true;
				int openparen = -1, closeparen = -1;

				if (FindNextSet(list, ref openparen, ref closeparen))
				{
					done = false;
					DIRECTION direction = DIRECTION.BACK;

					// When wrapping parens were removed, the indices have shifted, so this pass
					// skips distribution and the next pass finds the group again.
					if (!CleanExtraParens(ref list, ref openparen, ref closeparen))
					{
                        int distributionOperation = -1;
						// A group with no usable operator before it and nothing after it ends the
						// loop, with its parens left in place.
						done = GetNextOperation(list, openparen, closeparen, out distributionOperation, out direction);
						if (!done)
						{
							list = Distribute(list, distributionOperation, direction, openparen, closeparen);
							DisplayList("After Distribute", list);
						}
					}
				}
			}

			return ExpandList(list);
		}

		/// <summary>
		/// Picks the operator to distribute. By default it takes the token before the open paren,
		/// working BACK. It takes the token after the close paren, working FORWARD, when nothing or
		/// an open paren precedes the group, or when an OR precedes and an AND follows, as in 'A |
		/// (B | C) &amp; D'. Returns true only when nothing usable precedes the group and nothing
		/// follows it.
		/// </summary>
		private bool GetNextOperation(ArrayList list, int openparen, int closeparen, out int distributionOperation, out DIRECTION direction)
		{
			direction = DIRECTION.BACK;
			bool complete = false;

			IToken front = null;
			IToken back = null;

			distributionOperation = -1;
			if (openparen > 0)
			{
				front = (IToken)list[openparen - 1];
				direction = DIRECTION.BACK;
				distributionOperation = openparen - 1;
			}

			if (closeparen + 1 < list.Count)
				back = (IToken)list[closeparen + 1];

			if ((front == null) || (front is OpenParenToken))
			{
				distributionOperation = closeparen + 1;
				complete = ((back == null));
				direction = DIRECTION.FORWARD;
			}

			if ((front != null) && (back != null) && (back is AndToken) && (front is OrToken))
			{
				distributionOperation = closeparen + 1;
				direction = DIRECTION.FORWARD;
			}

			return complete;
		}

		/// <summary>
		/// Walks from each open paren to the first close paren, moving the start to any open paren
		/// passed, so '((A | B) &amp; C)' yields the pair around 'A | B'. A recorded pair is later
		/// replaced only by one reached past an outer open paren. Every open paren needs a later
		/// close paren, because the inner walk never checks the list's end.
		/// </summary>
		private bool FindNextSet(ArrayList list, ref int openparen, ref int closeparen)
		{
			bool done = false;
			bool result = false;
			int start = 0;

			while (!done)
			{
				done = true;
				for (int i = start; i < list.Count; i++)
				{
					bool innerfound = false;
					if (list[i] is OpenParenToken)
					{
						int j = i + 1;

						while (!(list[j] is CloseParenToken))
						{
							if (list[j] is OpenParenToken)
							{
								i = j;
								innerfound = true;
							}
							j++;
						}

						if (!innerfound)
						{
							done = false;
							start = j;
						}

						if (!result || (result && innerfound))
						{
							openparen = i;
							closeparen = j;
							result = true;
							break;
						}
					}

				}
			}

			return result;
		}

		/// <summary>
		/// Assumes elements and connectors alternate inside the group. Working BACK, 'A &amp; (B |
		/// C)' becomes '(B&amp;A | C&amp;A)': each element is replaced by a joined token, and the
		/// operator and A are then removed. Working FORWARD onto a second group crosses the two
		/// groups, so '(A | B) &amp; (C | D)' becomes '(A&amp;C | A&amp;D | B&amp;C | B&amp;D)'.
		/// </summary>
		private ArrayList Distribute(ArrayList list, int distributionOperation, DIRECTION direction, int openparen, int closeparen)
		{
			int setstart = -1;
			int setend = -1;
			bool wasset = false;

			if ((direction == DIRECTION.FORWARD) && (list[distributionOperation + 1] is OpenParenToken))
			{
				int innerend = -1;
				int innerlevel = 1;
				for (int i = distributionOperation + 2; i < list.Count; i++)
				{
					if (list[i] is OpenParenToken)
						innerlevel++;
					else if (list[i] is CloseParenToken)
						innerlevel--;

					if (innerlevel == 0)
					{
						innerend = i;
						break;
					}
				}

				if (innerend == -1)
					throw new Exception("PARSE ERROR");

				wasset = true;
				setstart = distributionOperation + 1;
				setend = innerend;
			}

			ArrayList newlist = new ArrayList();

			for (int i = (openparen + 1); i < closeparen; i += 2)
			{
				if (!wasset)
				{
					if (list[i] is ElementToken)
					{
						ElementToken token = new ElementToken();
						token.JoinTokens((IToken)list[i],
										 (IToken)list[distributionOperation],
										 (IToken)list[(direction == DIRECTION.FORWARD) ? distributionOperation + 1 : distributionOperation - 1]);

						list.RemoveAt(i);
						list.Insert(i, token);
					}
					else
						throw new Exception("PARSE ERROR - non-element join.");
				}
				else
				{
					for (int j = setstart + 1; j < setend; j += 2)
					{
						if (list[j] is ElementToken)
						{
							ElementToken token = new ElementToken();
							token.JoinTokens((IToken)list[i],
											 (IToken)list[distributionOperation],
											 (IToken)list[j]);
							newlist.Add(token);

							if ((list[j + 1] is AndToken) || (list[j + 1] is OrToken))
								newlist.Add(list[j + 1]);
						}
						else
							throw new Exception("PARSE ERROR - non-element join.");
					}

					if ((list[i + 1] is AndToken) || (list[i + 1] is OrToken))
						newlist.Add(list[i + 1]);
				}
			}

			if (direction == DIRECTION.FORWARD)
			{
				if (setstart == -1)
				{
					list.RemoveAt(distributionOperation + 1);
					list.RemoveAt(distributionOperation);
				}
				else
				{
					// The operator and the second group lie after closeparen, so removing them
					// first keeps openparen and closeparen valid for the removal below.
					for (int j = setend; j > distributionOperation - 1; j--)
					{
						list.RemoveAt(j);
					}

					for (int j = closeparen - 1; j > openparen; j--)
					{
						list.RemoveAt(j);
					}

					newlist = ExpandList(newlist);
					// Inserting from the end at one fixed position keeps newlist's order.
					for (int j = newlist.Count - 1; j > -1; j--)
					{
						list.Insert((openparen + 1), newlist[j]);
					}
				}
			}
			else
			{
				list.RemoveAt(distributionOperation);
				list.RemoveAt(distributionOperation - 1);
			}

			list = ExpandList(list);
			return list;
		}

		private void DisplayList(string comment, ArrayList list)
		{
			if (_writer != null)
			{
				_writer.WriteLine("{0}: {1}", comment, list.Count);
				foreach (IToken token in list)
				{
					_writer.Write(token.Text);
				}
				_writer.WriteLine("\r\n");
				_writer.Flush();
			}
		}

		/// <summary>
		/// Each run such as 'A &amp; B &amp; C' that ends in an element is collapsed by
		/// ElementToken.Compress, which edits the list itself. The scan then restarts because the
		/// indices have changed. A run ending in an AND is left alone.
		/// </summary>
		private ArrayList JoinAllAnds(ArrayList list)
		{
			bool done = false;

			while (!done)
			{
				done = true;
				for (int i = 0; i < list.Count; i++)
				{
					if ((list[i] is AndToken) && (list[i - 1] is ElementToken))
					{
						int j = i;
						while ((j < list.Count) && ((list[j] is AndToken) || (list[j] is ElementToken)))
						{
							j++;
						}

						if (list[j - 1] is ElementToken)
						{
							ElementToken token = new ElementToken();
							token.Compress(list, i - 1, j - 1);
							done = false;
							break;
						}
					}
				}
			}

			return list;
		}

		/// <summary>
		/// Expands the first compressed or joined element, then rescans from the start until none
		/// remain.
		/// </summary>
		private ArrayList ExpandList(ArrayList list)
		{
			bool done = false;

			while (!done)
			{
				done = true;
				for (int i = 0; i < list.Count; i++)
				{
					IToken token = (IToken)list[i];

					if ((token is ElementToken) && ((ElementToken)token).Compressed)
					{
						((ElementToken)token).Expand(list, i);
						done = false;
						break;
					}
					else
						if ((list[i] is ElementToken) && ((ElementToken)list[i]).Joined)
					{
						((ElementToken)list[i]).Expand(list, i);
						done = false;
						break;
					}
				}
			}

			return list;
		}

		/// <summary>
		/// Strips outer pairs that wrap the group directly, so '((A))' becomes '(A)'. Both indices
		/// drop by one for each removal, and the method recurses until no wrapper remains. Returns
		/// true if any pair was removed.
		/// </summary>
		private bool CleanExtraParens(ref ArrayList list, ref int openparen, ref int closeparen)
		{
            bool ret = false;
			int open = openparen - 1;
			int close = closeparen + 1;

			if ((open != -1) && (list[open] is OpenParenToken) &&
				(close != -1) && (list[close] is CloseParenToken))
			{
				ret = true;
				// Removing the close paren first keeps the open paren's index valid.
				list.RemoveAt(close);
				list.RemoveAt(open);

                //
                // We cannot expand the span of the parens from either side
                // due to the special case where we have a multi-level,
                // nested joined autapse selection. After this the next
                // call to clean extra parens would revert openparen && 
                // closeparen to their previous values then a bunch of
                // incorrect indexing would occur.
                //
                openparen--;
                closeparen--;

				// Continue to clean until we cannot
				ret |= CleanExtraParens(ref list, ref openparen, ref closeparen);
			}

            return ret;
		}
	}
}
