using System;

namespace WpfMazeGenerator
{
   public sealed class BoundaryCacheSingleton
   {
      #region Singleton Implementation

      // The one and only instance of this cache.
      static readonly BoundaryCacheSingleton s_Instance = new BoundaryCacheSingleton();

      // Explicit static constructor to tell C# compiler not to mark type as beforefieldinit.
      static BoundaryCacheSingleton()
      {
      }

      /// <summary>
      /// One and only instance.
      /// </summary>
      public static BoundaryCacheSingleton Instance
      {
         get { return s_Instance; }
      }
      #endregion

      /// <summary>
      /// Null until the first Remember call; returned as the same array reference, so callers that
      /// change it change the cached outline too.
      /// </summary>
      private      Nullable<Boolean>[,]  _CachedTable;

      private MazeShapeEnum _Flavor = MazeShapeEnum.None;
      /// <summary>
      /// -1 with MazeShapeEnum.None means nothing is cached yet, since Match needs all three values
      /// to agree.
      /// </summary>
      private int _Width        = -1;
      private int _Height       = -1;

      /// <summary>
      /// Private constructor so that nobody can 'new' an instance.
      /// </summary>
      BoundaryCacheSingleton()
      {
      }

      public Boolean Match(MazeShapeEnum flavor, int w, int h)
      {
         return (_Flavor == flavor) && (w == _Width) && (h == _Height);
      }

      /// <summary>
      /// Keeps one entry only: a new shape or size replaces the previous table.
      /// </summary>
      public void Remember(MazeShapeEnum flavor, int w, int h, Nullable<Boolean>[,] table)
      {
         _Flavor = flavor;
         _Width = w;
         _Height = h;
         _CachedTable = table;
      }

      public Nullable<Boolean>[,] CachedTable { get { return _CachedTable; } }
   }
}
