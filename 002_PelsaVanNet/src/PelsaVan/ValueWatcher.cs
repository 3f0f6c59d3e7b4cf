/*
 * Holds a value and raises ValueChanged only when it really changes. It also keeps a list of
 * actions that undo close-cancelling hooks, such as those added by SetSyncVisible.
 * UnbindClosingCanceler runs that list and empties it.
 */
using System;
using System.Collections.Generic;

namespace PelsaVan
{
	/// <summary>
	/// 値とその変更を監視します。
	/// </summary>
	/// <typeparam name="T">値の型</typeparam>
	public class ValueWatcher<T> : IIOValue<T>
	{
		private T _value;
		private readonly List<Action> _closing_unbinders = new List<Action>();

		/// <summary>
		/// 値を取得または設定します。値が変わったときに ValueChanged を発生させます。
		/// </summary>
		public T Value
		{
			get { return this._value; }
			set
			{
				// Assigning an equal value does nothing and raises no event.
				if (EqualityComparer<T>.Default.Equals(this._value, value)) {
					return;
				}
				this._value = value;
				// Copies the delegate to a local so an unsubscribe between the check and the call
				// cannot leave it null.
				var handler = this.ValueChanged;
				if (handler != null) {
					handler();
				}
			}
		}

		/// <summary>
		/// 値が変わったときに発生します。
		/// </summary>
		public event Action ValueChanged;

		/// <summary>
		/// 閉じる操作の取り消しを解除する処理を登録します。
		/// </summary>
		public void AddClosingUnbinder(Action unbinder)
		{
			this._closing_unbinders.Add(unbinder);
		}

		/// <summary>
		/// 同期させたウィンドウの、閉じる操作の取り消しを解除します。(以後は本当に閉じます)
		/// </summary>
		public void UnbindClosingCanceler()
		{
			foreach (var unbinder in this._closing_unbinders) {
				unbinder();
			}
			// Clearing keeps a second call from running the same unbinders again.
			this._closing_unbinders.Clear();
		}
	}
}
