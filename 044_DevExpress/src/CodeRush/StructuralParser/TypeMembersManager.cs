/*
 * Tracks an access priority per type whose members are cached, releases the members of types that
 * pass a caller-supplied criterion, and counts types whose members are held. UpdatePriority sets
 * an access flag before taking the lock and clears it inside the lock. A release pass that sees
 * the flag clears it and returns, freeing the lock for that call. GetPrioritiesLock exposes the
 * map itself so that outside code can lock on the same object.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	public class TypeMembersManager
	{
		private int _TypeWithMembersCount;
		private IFileCacheProvider _FileCacheProvider;

		private bool _MembersIsAccessed;
		private Dictionary<ICachedMemberType, IPriority> _Priorities = new Dictionary<ICachedMemberType, IPriority>();

		public TypeMembersManager(IFileCacheProvider cacheFileSignatureProvider)
		{
			_FileCacheProvider = cacheFileSignatureProvider;
		}

		public void ReleaseUnusedMembers(MembersReleaseCriteria shouldReleaseMembers)
		{
			lock (_Priorities)
			{
				// The count is rebuilt during the pass from kept types that are not
				// MembersAreReleasedWithoutLock; a pass that returns early leaves it covering only
				// the entries visited.
				_TypeWithMembersCount = 0;
				long currentTime = DateTime.UtcNow.Ticks;
                foreach (KeyValuePair<ICachedMemberType, IPriority> pair in _Priorities)
				{

					if (_MembersIsAccessed)
					{
						_MembersIsAccessed = false;
						return;
					}

                    ICachedMemberType type = pair.Key;
                    IPriority priority = pair.Value;
					if (type.CanReleaseMembers() && shouldReleaseMembers(priority, currentTime))
					{
						if (priority != null)
							priority.ResetToDefault();

						if (_MembersIsAccessed)
						{
							_MembersIsAccessed = false;
							return;
						}

						type.ReleaseMembers();
					}
					else if (!type.MembersAreReleasedWithoutLock)
						_TypeWithMembersCount++;
				}
			}
		}

		/// <summary>
		/// Replaces any existing priority for the type, yet counts the type again each time it is
		/// added.
		/// </summary>
		public void Add(ICachedMemberType type, IPriority start)
		{
			lock (_Priorities)
			{
				if (!type.MembersAreReleasedWithoutLock)
					_TypeWithMembersCount++;

				_Priorities[type] = start;
			}
		}

		public void UpdatePriority(ICachedMemberType type)
		{

			_MembersIsAccessed = true;

			lock (_Priorities)
			{
				if (_Priorities.ContainsKey(type))
					_Priorities[type].UpdatePriority();

				_MembersIsAccessed = false;
			}
		}

		public object GetPrioritiesLock()
		{
			return _Priorities;
		}

		/// <summary>
		/// Runs outside the lock and adds one to the count for every load; with no provider it
		/// returns null and leaves the type untouched.
		/// </summary>
		public IElementCollection LoadMembers(ICachedMemberType memberType)
		{
			if (_FileCacheProvider == null)
				return null;

			IElementCollection members = _FileCacheProvider.LoadMembers(memberType);

			memberType.SetMembers(members);

			_TypeWithMembersCount++;
			return members;
		}

		public int TypeWithMembersCount
		{
			get { return _TypeWithMembersCount; }
		}

		public int RegisteredTypeCount
		{
			get {
				if (_Priorities == null)
					return 0;

				return _Priorities.Count;
			}
		}

		/// <summary>
		/// A type that is not tracked is ignored, so the count drops only for a type that was
		/// added.
		/// </summary>
		public void RemoveType(ICachedMemberType cachedType)
		{
			lock(_Priorities)
			{
				if (_Priorities.ContainsKey(cachedType))
				{
					if (!cachedType.MembersAreReleasedWithoutLock)
						_TypeWithMembersCount--;

					_Priorities.Remove(cachedType);

				}
			}
        }
        
	}
}
