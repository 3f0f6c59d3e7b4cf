/*
 * Records how a string was edited as a list of changed ranges. Each range pairs a span in the
 * origin with its span in the edited text. Sets come from one of three sources: a single
 * replacement, a search-and-edit pass whose callback collects every edit, or a before/after text
 * pair whose one differing region is found lazily. Correct rebuilds the text with some ranges
 * given new results. Combine chains a later set, whose origin must equal this Text, into one set
 * that maps this origin straight to the later text. Both Replace overloads build a set on Text and
 * then combine it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PelsaVan.ComponentModel;

namespace PelsaVan.Text
{
	public sealed class StringChangedRanges : StringSource
	{
		/// <summary>
		/// The edited text, exposed as Text. The origin itself is kept by the base class.
		/// </summary>
		private readonly string _changed_text;
		private readonly ReadOnlyCollection<ChangedRange> _ranges;

		/// <summary>
		/// The corrector returns a new result string for a range, or null to keep its current
		/// result. When every call returns null, this same instance comes back unchanged.
		/// </summary>
		public StringChangedRanges Correct(Func<ChangedRange, string> corrector)
		{
			Checker.ArgumentNotNull(corrector);
			
			var list = Ranges.Select(corrector).ToArray();
			if (!list.Where(item => item != null).Any()) return this;

			return new StringChangedRanges(this, list);
		}
		private StringChangedRanges(StringChangedRanges origin, string[] list)
			: base(origin)
		{
			// Each range's corrected string, or its current result text, is keyed by the range's
			// origin span. The replacements are therefore applied to Origin, not to Text. The
			// lengths match because list was projected from Ranges.
			var changed_list = origin.Ranges.Zip(list, (range, result) => (result ?? range.TextInResult).Cash().WithKey(range.InOrigin)).ToArray();
			_changed_text = Origin.Replace(changed_list);
			// Result spans are recomputed, because a corrected string of a different length shifts
			// every later range.
			_ranges = ReplaceChangedRangesCore(changed_list).ToArray().ToReadOnlyCollection();
		}

		public StringChangedRanges Combine(StringChangedRanges nextChanges)
		{
			// The string equality check means nextChanges must describe edits made on exactly this
			// Text. The combined set keeps this origin and takes the later set's text.
			if (nextChanges == null || nextChanges.Ranges.Count == 0) return this;
			Checker.ArgumentTrue(Text == nextChanges.Origin);

			return new StringChangedRanges(this, nextChanges);
		}
		private StringChangedRanges(StringChangedRanges old, StringChangedRanges @new)
			: base(old)
		{
			_changed_text = @new._changed_text;
			_ranges = CombineCore(old.Ranges, @new.Ranges).ToArray().ToReadOnlyCollection();
		}

		/// <summary>
		/// Both lists are positioned in the intermediate text, which is this Text and the later
		/// origin. Old ranges are placed by InResult and new ones by InOrigin. Items whose
		/// intermediate spans overlap or touch are united into one group, and each finished group
		/// becomes one combined range.
		/// </summary>
		private IEnumerable<ChangedRange> CombineCore(ReadOnlyCollection<ChangedRange> old, ReadOnlyCollection<ChangedRange> @new)
		{
			var current = new
			{
				Old = IndexRange.Invalid,
				OldMid = IndexRange.Invalid,
				Mid = IndexRange.Invalid,
				NewMid = IndexRange.Invalid,
				New = IndexRange.Invalid,
			};
			// These are the running shifts from intermediate positions to origin and final
			// positions. They are used to place a group that only one of the two steps changed.
			int oldoffset = 0, newoffset = 0;
			foreach (var item in CombineCoreEnum(old, @new))
			{
				var changed = item.Key;
				var range = item.Value;
				var next = new
				{
					Old = changed ? range.InOrigin : IndexRange.Invalid,
					OldMid = changed ? range.InResult : IndexRange.Invalid,
					Mid = changed ? range.InResult : range.InOrigin,
					NewMid = changed ? IndexRange.Invalid : range.InOrigin,
					New = changed ? IndexRange.Invalid : range.InResult,
				};
				// A group closes only when the next item starts strictly after its end. For
				// example, a group ending at 5 absorbs an item starting at 5 but closes before one
				// starting at 6.
				if (current.Mid.Next < next.Mid.Start && current.Mid.IsValid)
				{
					yield return CombineCore(current.Old, current.OldMid, current.NewMid, current.New, ref oldoffset, ref newoffset);
					current = next;
					continue;
				}
				current = new
				{
					Old = current.Old.EntireRange(next.Old),
					OldMid = current.OldMid.EntireRange(next.OldMid),
					Mid = current.Mid.EntireRange(next.Mid),
					NewMid = current.NewMid.EntireRange(next.NewMid),
					New = current.New.EntireRange(next.New),
				};
			}
			if (current.Mid.IsValid)
			{
				var last = CombineCore(current.Old, current.OldMid, current.NewMid, current.New, ref oldoffset, ref newoffset);
				// Only the final group is checked this way; it is dropped when its origin and
				// result texts are equal.
				if (last.TextInOrigin != last.TextInResult) yield return last;
			}
		}
		/// <summary>
		/// When both steps touched a group, each outer range is stretched by however far the other
		/// step's intermediate span reaches beyond its own. When only one step touched it, the
		/// other side is that step's intermediate span shifted by the accumulated offset.
		/// </summary>
		private ChangedRange CombineCore(IndexRange old, IndexRange oldmid, IndexRange newmid, IndexRange @new, ref int oldoffset, ref int newoffset)
		{
			IndexRange o, n;
			if (old.IsValid && @new.IsValid)
			{
				o = IndexRange.FromStartNext(old.Start + (newmid.Start - oldmid.Start).LimitMax(0), old.Next + (newmid.Next - oldmid.Next).LimitMin(0), true);
				n = IndexRange.FromStartNext(@new.Start + (oldmid.Start - newmid.Start).LimitMax(0), @new.Next + (oldmid.Next - newmid.Next).LimitMin(0), true);
			}
			else if (old.IsValid)
			{
				o = old;
				n = oldmid.Offset(newoffset);
			}
			else
			{
				o = newmid.Offset(oldoffset);
				n = @new;
			}
			var entire = oldmid.EntireRange(newmid);
			// The offsets are measured at the group's end, so that later groups changed by a
			// single step land correctly.
			oldoffset = o.Next - entire.Next;
			newoffset = n.Next - entire.Next;
			// Texts are passed as null so that Found reads them from this owner on demand.
			return new Found(this, o, null, n, null);
		}
		
		/// <summary>
		/// Merges the two ordered lists by intermediate position. The key true marks an old range
		/// and false a new range. On a tie the old range comes first.
		/// </summary>
		private static IEnumerable<KeyValuePair<bool, ChangedRange>> CombineCoreEnum(ReadOnlyCollection<ChangedRange> old, ReadOnlyCollection<ChangedRange> @new)
		{
			using (var left = old.GetEnumerator())
			using (var right = @new.GetEnumerator())
			{
				if (!left.MoveNext())
				{
					while (right.MoveNext()) yield return new KeyValuePair<bool, ChangedRange>(false, right.Current);
					yield break;
				}
				// An empty later list yields nothing, but Combine has already returned before
				// reaching this case.
				if (!right.MoveNext()) yield break;
				while (true)
				{
					if (left.Current.InResult.Start <= right.Current.InOrigin.Start)
					{
						yield return new KeyValuePair<bool, ChangedRange>(true, left.Current);
						if (left.MoveNext()) continue;

						yield return new KeyValuePair<bool, ChangedRange>(false, right.Current);
						while (right.MoveNext()) yield return new KeyValuePair<bool, ChangedRange>(false, right.Current);
						break;
					}
					else
					{
						yield return new KeyValuePair<bool, ChangedRange>(false, right.Current);
						if (right.MoveNext()) continue;

						yield return new KeyValuePair<bool, ChangedRange>(true, left.Current);
						while (left.MoveNext()) yield return new KeyValuePair<bool, ChangedRange>(true, left.Current);
						break;
					}
				}
			}
		}

		public StringChangedRanges Replace(IndexRange range, string replacement)
		{
			// The range refers to the current Text. Combining maps the new edit back onto this
			// origin.
			return Combine(FromOrigin(Text).ReplaceOrigin(range, replacement));
		}
		public StringChangedRanges Replace(StringSearchArgs sArgs, StringEditArgs eArgs, IndexRange range = default(IndexRange))
		{
			return Combine(FromOrigin(Text).ReplaceOrigin(sArgs, eArgs, range));
		}

		public sealed override string Text => _changed_text;
		public ReadOnlyCollection<ChangedRange> Ranges => _ranges;

		public sealed override string ToString()
		{
			// Each range's result span is replaced by its bracketed "[old] > [new]" description,
			// which makes edits visible when debugging.
			var result = Text.Replace(Ranges.ZipValue(range => " " + range.ToString() + " ").SelectKeys(range => range.InResult));
			return result;
		}

		internal StringChangedRanges(StringSource origin, IndexRange range, string replacement)
			: base(origin)
		{
			Checker.ArgumentNotNull(replacement, 2);
			Checker.ArgumentTrue(range.IsValid, 2);
			Checker.ArgumentInnerRange(origin.Origin.Length, range, 2);

			_changed_text = Origin.Replace(range, replacement);
			// The result span starts where the origin span starts and takes the replacement's
			// length. For example, replacing [1,3) with "XYZW" gives a result span at 1 of length
			// 4.
			_ranges = new ChangedRange[] { new Found(this, range, null, range.ChangeLength(replacement.Length), replacement), }.ToReadOnlyCollection();
		}
		internal StringChangedRanges(StringSource origin, StringSearchArgs sArgs, StringEditArgs eArgs, IndexRange range)
			: base(origin)
		{
			Checker.ArgumentNotNull(sArgs);
			Checker.ArgumentNotNull(eArgs);
			try
			{
				// The queue is a shared pooled instance, so it is cleared before use. The finally
				// block detaches the callback, so a later edit through eArgs cannot add to a queue
				// already handed back.
				var changed_list = StaticContainer<Queue<KeyValuePair<IndexRange, string>>>.Take();
				changed_list.Clear();
				// Each edit reports the origin span it replaced and the string put there.
				eArgs.SetEditedCallback((source, changed) => changed_list.Enqueue(new KeyValuePair<IndexRange, string>(source.InnerRangeInOrigin, changed)));
				_changed_text = Origin.Replace(sArgs, eArgs, range);
				_ranges = ReplaceChangedRangesCore(changed_list).ToArray().ToReadOnlyCollection();
				StaticContainer<Queue<KeyValuePair<IndexRange, string>>>.Return(changed_list);
			}
			finally
			{
				eArgs.SetEditedCallback(null);
			}
		}

		/// <summary>
		/// Sorts the edits by origin start and accumulates the length change of earlier edits to
		/// place each result span. For example, [2,4)-&gt;"xyz" and [7,8)-&gt;"" give results at 2
		/// (length 3) and 8 (length 0).
		/// </summary>
		private IEnumerable<ChangedRange> ReplaceChangedRangesCore(IEnumerable<KeyValuePair<IndexRange, string>> changedList)
		{
			var offset = 0;
			foreach (var pair in changedList.OrderBy(pair => pair.Key.Start))
			{
				var changedInnerRange = new IndexRange(pair.Key.Start + offset, pair.Value.Length);
				offset += (pair.Value.Length - pair.Key.Length);
				yield return new Found(this, pair.Key, null, changedInnerRange, pair.Value);
			}
		}
		/// <summary>
		/// The single Search range works out its spans the first time either of them is read.
		/// </summary>
		internal StringChangedRanges(StringSource origin, string newText, int newEndIndex) : base(origin)
		{
			_changed_text = newText;
			_ranges = new ChangedRange[] { new Search(this, newEndIndex), }.ToReadOnlyCollection();
		}

		/// <summary>
		/// Equality and hashing use both spans and the owning set, so equal spans in different sets
		/// are not equal.
		/// </summary>
		public abstract class ChangedRange : PelsaVanCore.ElementValue<ChangedRange>
		{
			private readonly StringChangedRanges _owner;
			internal ChangedRange(StringChangedRanges owner)
			{
				Checker.ArgumentNotNull(owner);
				_owner = owner;
			}

			public StringChangedRanges AllChanges => _owner;

			public abstract IndexRange InOrigin { get; }
			public abstract IndexRange InResult { get; }
			public virtual string TextInOrigin => _owner.Origin.Substring(InOrigin);
			public virtual string TextInResult => _owner.Text.Substring(InResult);

			public int LinesInOrigin
			{
				get
				{
					// Lines are counted afresh on every read, from the line numbers of the start
					// and end positions. The +1 makes a span on one line count as 1.
					var result = _owner.LineInOrigin(InOrigin.Next) - _owner.LineInOrigin(InOrigin.Start) + 1;
					return result;
				}
			}
			/// <summary>
			/// The value -1 means the result line count is not yet computed; after the first read
			/// it is cached.
			/// </summary>
			private int _new_range_lines = -1;
			public int LinesInResult
			{
				get
				{
					if (_new_range_lines < 0) _new_range_lines = InResult.CountLine(_owner.Text);
					return _new_range_lines;
				}
			}

			public sealed override bool Equals(ChangedRange other)
			{
				if (other == null) return false;
				if (ReferenceEquals(this, other)) return true;

				var result = InOrigin == other.InOrigin && InResult == other.InResult && AllChanges == other.AllChanges;
				return result;
			}
			public sealed override int GetHashCode()
			{
				int result;
				result = this.InOrigin.GetHashCode() ^ this.InResult.GetHashCode() ^ this.AllChanges.GetHashCode();
				return result;
			}
			public sealed override string ToString()
			{
				var result = @"[" + TextInOrigin.Replace("\r", "\\r").Replace("\n", "\\n") + @"] > [" + TextInResult.Replace("\r", "\\r").Replace("\n", "\\n") + @"]";
				return result;
			}
		}
		/// <summary>
		/// When a text is passed as null, it is filled lazily from the owner's strings on its first
		/// read and then kept.
		/// </summary>
		private sealed class Found : ChangedRange
		{
			private string _old_text;
			private string _new_text;
			private readonly IndexRange _old_range;
			private readonly IndexRange _new_range;
			internal Found(StringChangedRanges owner, IndexRange oldRange, string oldText, IndexRange newRange, string newText)
				: base(owner)
			{
				_old_range = oldRange;
				_new_range = newRange;
				_old_text = oldText;
				_new_text = newText;
			}

			public sealed override string TextInResult
			{
				get
				{
					if (_new_text == null) _new_text = base.TextInResult;
					return _new_text;
				}
			}
			public sealed override string TextInOrigin
			{
				get
				{
					if (_old_text == null) _old_text = base.TextInOrigin;
					return _old_text;
				}
			}

			public sealed override IndexRange InOrigin => _old_range;
			public sealed override IndexRange InResult => _new_range;
		}
		/// <summary>
		/// Locates the one differing region between Origin and Text on the first read of either
		/// span. Set clears _set before invoking it, so the comparison runs once.
		/// </summary>
		private sealed class Search : ChangedRange
		{
			private Action _set;

			internal Search(StringChangedRanges owner, int newEndIndex) : base(owner)
			{
				Checker.ArgumentTrue(newEndIndex <= AllChanges.Text.Length);
				_set = Set(newEndIndex);
			}

			private IndexRange _old_range = IndexRange.Invalid;
			private IndexRange _new_range = IndexRange.Invalid;
			private void Set()
			{
				var set_action = _set;
				_set = null;
				if (set_action != null) set_action.Invoke();
			}
			private Action Set(int newEndIndex)
			{
				Action result = () =>
				{
					// The helper expects the shorter string first, so the out parameters are
					// swapped to keep the origin and result spans in their right places.
					if (AllChanges.Origin.Length < AllChanges.Text.Length)
					{
						Set(AllChanges.Origin, AllChanges.Text, out _old_range, out _new_range);
					}
					else
					{
						Set(AllChanges.Text, AllChanges.Origin, out _new_range, out _old_range);
					}

					if (!_new_range.IsForward || !_old_range.IsForward)
					{
						// A positive newEndIndex anchors the change to end there. With "aa" to
						// "aaa" and newEndIndex 3, the result span becomes [2, length 1) and the
						// origin span becomes [2, length 0).
						if (newEndIndex > 0)
						{
							var newLength = Math.Max(0, AllChanges.Text.Length - AllChanges.Origin.Length);
							var oldLength = Math.Max(0, AllChanges.Origin.Length - AllChanges.Text.Length);
							var start = newEndIndex - newLength;
							if (0 <= start && start + oldLength <= AllChanges.Origin.Length)
							{
								_new_range = new IndexRange(start, newLength);
								_old_range = new IndexRange(start, oldLength);
							}
						}
						else
						{
							// Without an anchor, a forward span whose start meets the other span's
							// end absorbs that span's length. The other span then collapses to
							// zero length at the same start.
							if (_new_range.IsForward && _old_range.Next == _new_range.Start)
							{
								_new_range = _new_range.AddLength(_old_range.Length);
								_old_range = _new_range.ChangeLength(0);
							}
							else if (_old_range.IsForward && _new_range.Next == _old_range.Start)
							{
								_old_range = _old_range.AddLength(_new_range.Length);
								_new_range = _old_range.ChangeLength(0);
							}
						}
					}
				};
				return result;
			}
			/// <summary>
			/// start becomes the length of the common prefix. end and pos are the inclusive last
			/// indices before the common suffix. The suffix scan is not bounded by start, so for
			/// "aa" against "aaa" start is 2, end is -1 and pos is 0.
			/// </summary>
			private static void Set(string shorter, string longer, out IndexRange rangeS, out IndexRange rangeL)
			{
				var start = 0;
				for (; start < shorter.Length; start++)
				{
					if (shorter[start] != longer[start]) break;
				}
				var end = shorter.Length - 1;
				var pos = longer.Length - 1;
				while (0 <= end)
				{
					if (shorter[end] != longer[pos]) break;
					end--;
					pos--;
				}
				rangeS = IndexRange.FromStartEnd(start, end, start <= end + 1);
				rangeL = IndexRange.FromStartEnd(start, pos, start <= pos + 1);
			}

			public sealed override IndexRange InOrigin
			{
				get
				{
					Set();
					return _old_range;
				}
			}
			public sealed override IndexRange InResult
			{
				get
				{
					Set();
					return _new_range;
				}
			}
		}
	}
}
