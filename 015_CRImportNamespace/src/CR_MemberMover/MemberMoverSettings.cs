/*
 * Holds the member mover's options: whether only top-level regions show, the target position, and
 * favorite region names. The favorites collection exists from construction and is exposed without
 * a setter, so callers modify it in place.
 */
using System.Collections.Specialized;

namespace CR_MemberMover
{
   public class Settings
   {
      MemberTargetPosition _MemberTargetPosition;
      public bool ShowTopLevelRegionsOnly { get; set; }

      public MemberTargetPosition MemberTargetPosition
      {
         get { return _MemberTargetPosition; }
         set { _MemberTargetPosition = value; }
      }

      StringCollection _FavoriteRegions = new StringCollection();
      public StringCollection FavoriteRegions { get { return _FavoriteRegions; } }
   }
}
