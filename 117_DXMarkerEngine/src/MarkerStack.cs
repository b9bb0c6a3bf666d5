	using DevExpress.CodeRush.Core;
	using System;

	namespace DX_MarkerEngine
	{
		// MarkerStack uses the ArrayList that is implemented in MarkerCollectionBase.
		// It overrides OnValidate so that only non-null references are added.
		// We also add methods Push and Pop to implement the LIFO semantics, along with Peek and
		// IsEmpty.
		internal class MarkerStack : MarkerCollectionBase
		{
			#region Override of protected methods
			protected override void OnValidate(object value)
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
			}
			#endregion
			#region Public methods
			public void CopyTo(IMarker[] array, int index)
			{
				List.CopyTo((Array)array, index);
			}

			public int IndexOf(IMarker value)
			{
				return List.IndexOf(value);
			}

			/// <summary>
			/// An empty stack throws rather than returning null; check IsEmpty first.
			/// </summary>
			public IMarker Peek()
			{
				if (Count == 0)
				{
					throw new InvalidOperationException("Cannot peek if stack is empty.");
				}
				return (IMarker) List[Count - 1];
			}

			/// <summary>
			/// Top of the stack is the last list element. Only concrete Marker instances lose their
			/// adornment on pop; other IMarker implementations are just removed.
			/// </summary>
			public IMarker Pop()
			{
				if (Count == 0)
				{
					throw new InvalidOperationException("Cannot pop if stack is empty.");
				}
				IMarker result = (IMarker) List[Count - 1];
				List.RemoveAt(Count - 1);
				Marker m = result as Marker;
				if (m != null)
				{
					m.RemoveAdornment();
				}
				return result;
			}

			public void Push(IMarker value)
			{
				List.Add(value);
				Marker m = value as Marker;
				if (m != null)
				{
					m.AddAdornment();
				}
			}
			#endregion

			public bool IsEmpty
			{
				get
				{
					return Count == 0;
				}
			}

			/// <summary>
			/// Index 0 is the bottom, oldest marker and Count - 1 the top.
			/// </summary>
			public IMarker this[int index]
			{
				get
				{
					return (IMarker)InnerList[index];
				}
			}
		}
	}
