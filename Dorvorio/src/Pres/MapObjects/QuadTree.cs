/*
 * Spatial index that stores items of type T by Rect bounding box in a tree of tiles, each split
 * into quarters. A tile keeps the items that will not fit inside one of its quarters. Once a leaf
 * shallower than MaxDepth holds MaxItemCountBeforeSubdivision items, the next Add that can go
 * deeper gives it four sub-tile slots and pushes its items down where they fit. Growing the
 * covered area or removing items rebuilds the whole tree from a new top tile and re-adds the
 * surviving items. Queries walk the tiles depth-first with an explicit stack and skip sub-tiles
 * whose area misses the query rect.
 */
namespace Dorvorio.Pres.MapObjects
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Dorvorio.Pres.Utils;
    using UnityEngine;

    public class QuadTree<T>
    {
        private readonly struct QuadTreeItem
        {
            public T Item { get; }
            public Rect BoundingBox { get; }

            public QuadTreeItem(T item, Rect boundingBox)
            {
                Item = item;
                BoundingBox = boundingBox;
            }
        }

        private QuadTreeTile _topLevelTile;

        public int MaxDepth { get; }
        public int MaxItemCountBeforeSubdivision { get; }

        public QuadTree(Rect initialArea, int maxDepth, int maxItemCountBeforeSubdivision)
        {
            MaxDepth = maxDepth;
            MaxItemCountBeforeSubdivision = maxItemCountBeforeSubdivision;

            GenerateNew(initialArea);
        }

        private void GenerateNew(Rect area)
        {
            // Snapshots every stored item before the top tile is replaced. On the first call, from
            // the constructor, _topLevelTile is null, so the array is null and the overload below
            // builds an empty tree.
            GenerateNew(area, _topLevelTile?.GetItemSources().ToArray());
        }

        private void GenerateNew(Rect area, (T item, Rect boundingBox)[] items)
        {
            bool keepItems = _topLevelTile != null;

            _topLevelTile = new QuadTreeTile(this, area, 0);

            if (keepItems)
            {
                foreach ((T item, Rect boundingBox) in items)
                {
                    _topLevelTile.Add(item, boundingBox);
                }
            }
        }

        public void Add(T item, Rect boundingBox)
        {
            // A box wholly outside the current area rebuilds the tree over Combine of the old area
            // and the box, re-adding every item. A box that only partly overlaps does not grow the
            // area: no sub-tile can contain it, so it is stored in the top tile.
            if (!boundingBox.Overlaps(_topLevelTile.Area))
            {
                GenerateNew(new[] { _topLevelTile.Area, boundingBox }.Combine());
            }

            _topLevelTile.Add(item, boundingBox);
        }

        public void Remove(IEnumerable<T> removeItems)
        {
            // Rebuilds rather than deleting in place: every entry is collected, those whose item
            // appears in removeItems are dropped, and the rest are re-added to a fresh tree over
            // the same area.
            var allItems = _topLevelTile.GetItemSources().ToArray();
            var toRemove = allItems.Where(t => removeItems.Contains(t.item));
            var remainingItems = allItems.Except(toRemove);

            GenerateNew(_topLevelTile.Area, remainingItems.ToArray());
        }

        public void ExtendBoundingBox(Rect boundingBox)
        {
            // Once the area is extended, later boxes inside boundingBox lie within the top area
            // and can be placed in sub-tiles. A box already contained leaves the tree untouched.
            if (!_topLevelTile.Area.ContainsInclusive(boundingBox))
            {
                GenerateNew(new[] { _topLevelTile.Area, boundingBox }.Combine());
            }
        }

        public IEnumerable<T> GetInArea(Rect area) => _topLevelTile.GetItems(area);

        public bool TryGetInAreaNoAlloc(Rect area, List<T> items)
        {
            return _topLevelTile.TryGetItemsNoAlloc(area, items);
        }

        public IEnumerable<T> GetAll() => _topLevelTile.GetAllItems();

        private class QuadTreeTile
        {
            /// <summary>
            /// Static, so one traversal stack is shared by every QuadTree with the same T;
            /// TryGetItemsNoAlloc reuses it instead of allocating a stack per query.
            /// </summary>
            private static Stack<QuadTreeTile> _tileCache = new Stack<QuadTreeTile>();

            private readonly QuadTree<T> _quadTree;
            private readonly int _depth;
            private readonly List<QuadTreeItem> _items;
            /// <summary>
            /// Null until the tile subdivides. After that it has four slots indexed as
            /// GetPotentialIndex returns, and each slot is filled only when an Add first routes an
            /// item there.
            /// </summary>
            private QuadTreeTile[] _subTiles;

            public Rect Area { get; }
            
            public QuadTreeTile(QuadTree<T> quadTree, Rect area, int depth)
            {
                _quadTree = quadTree;
                Area = area;
                _depth = depth;
                _items = new List<QuadTreeItem>();
            }

            public IEnumerable<T> GetItems(Rect rect)
            {
                return GetItems(rect, this);
            }

            public bool TryGetItemsNoAlloc(Rect rect, List<T> items)
            {
                return TryGetItemsNoAlloc(rect, this, items);
            }

            /// <summary>
            /// Lazy depth-first walk that runs only as the caller enumerates. Each popped tile
            /// yields its own items that overlap rect, then pushes its overlapping sub-tiles, so
            /// results come in no spatial order.
            /// </summary>
            private static IEnumerable<T> GetItems(Rect rect, QuadTreeTile startTile)
            {
                Stack<QuadTreeTile> tiles = new Stack<QuadTreeTile>();
                tiles.Push(startTile);

                while (tiles.Count > 0)
                {
                    QuadTreeTile tile = tiles.Pop();

                    foreach (QuadTreeItem item in tile._items.Where(item => rect.Overlaps(item.BoundingBox)))
                    {
                        yield return item.Item;
                    }

                    if (tile._subTiles != null)
                    {
                        foreach (var subTile in tile._subTiles.Where(x => x != null && rect.Overlaps(x.Area)))
                        {
                            tiles.Push(subTile);
                        }
                    }
                }
            }

            /// <summary>
            /// Same walk as GetItems, but eager and using the static _tileCache. Matches are
            /// appended without clearing items, and the result is true whenever items is non-empty
            /// afterwards, including entries it held before the call.
            /// </summary>
            private static bool TryGetItemsNoAlloc(Rect rect, QuadTreeTile startTile, List<T> items)
            {
                if (_tileCache.Count > 0)
                {
                    _tileCache.Clear();
                }

                _tileCache.Push(startTile);

                while (_tileCache.Count > 0)
                {
                    var tile = _tileCache.Pop();

                    foreach (QuadTreeItem item in tile._items)
                    {
                        if (rect.Overlaps(item.BoundingBox))
                        {
                            items.Add(item.Item);
                        }
                    }

                    if (tile._subTiles != null)
                    {
                        foreach (var subTile in tile._subTiles)
                        {
                            if (subTile != null && rect.Overlaps(subTile.Area))
                            {
                                _tileCache.Push(subTile);
                            }
                        }
                    }
                }

                return items.Count > 0;
            }

            public IEnumerable<T> GetAllItems() => GetAllItems(this);

            private static IEnumerable<T> GetAllItems(QuadTreeTile startTile)
            {
                Stack<QuadTreeTile> tiles = new Stack<QuadTreeTile>();
                tiles.Push(startTile);

                while (tiles.Count > 0)
                {
                    QuadTreeTile tile = tiles.Pop();

                    foreach (QuadTreeItem item in tile._items)
                    {
                        yield return item.Item;
                    }

                    if (tile._subTiles != null)
                    {
                        foreach (var subTile in tile._subTiles.Where(x => x != null))
                        {
                            tiles.Push(subTile);
                        }
                    }
                }
            }

            /// <summary>
            /// Recursively gathers (item, box) pairs from this tile and every sub-tile into one
            /// list; the rebuilds use it to re-add items with their original boxes.
            /// </summary>
            public IEnumerable<(T item, Rect boundingBox)> GetItemSources()
            {
                var allItems = _items.Select(i => (i.Item, i.BoundingBox)).ToList();

                if (_subTiles != null)
                {
                    foreach (var tile in _subTiles.Where(t => t != null))
                    {
                        allItems.AddRange(tile.GetItemSources());
                    }
                }

                return allItems;
            }

            public void Add(T item, Rect boundingBox)
            {
                Add(item, boundingBox, this);
            }

            /// <summary>
            /// Descends one level per loop pass while the box can go deeper, then stores the item
            /// at the tile where the loop stopped. It stops at MaxDepth, for an oversized box, at a
            /// leaf below the subdivision count, or when the chosen sub-tile does not fully contain
            /// the box.
            /// </summary>
            private static void Add(T item, Rect boundingBox, QuadTreeTile tile)
            {
                while (tile._depth < tile._quadTree.MaxDepth)
                {
                    const float sizeLimit = 0.5f;

                    // A box over half the tile's width or height cannot fit one quarter. For
                    // example, a box 6 wide in a tile 10 wide stays here.
                    if (boundingBox.width > tile.Area.width * sizeLimit)
                    {
                        break;
                    }

                    if (boundingBox.height > tile.Area.height * sizeLimit)
                    {
                        break;
                    }

                    int potentialIndex = GetPotentialIndex(tile.Area.center, boundingBox.center);

                    if (tile._subTiles == null)
                    {
                        // A leaf splits only when its count equals the limit: with a limit of 4,
                        // the fifth Add into a leaf holding four items subdivides it. After the
                        // split the count is no longer checked, so this tile's own list can exceed
                        // the limit.
                        if (tile._items.Count != tile._quadTree.MaxItemCountBeforeSubdivision)
                        {
                            break;
                        }

                        // The sub-tile slots are set before the old items are re-added, so the
                        // recursive Add calls below take the sub-tile path and push each item down
                        // where it fits.
                        tile._subTiles = new QuadTreeTile[4];

                        var items = tile._items.ToArray();
                        tile._items.Clear();

                        foreach (var quadTreeItem in items)
                        {
                            Add(quadTreeItem.Item, quadTreeItem.BoundingBox, tile);
                        }
                    }

                    var subTile = tile._subTiles[potentialIndex];

                    if (subTile == null)
                    {
                        subTile = tile.CreateSubTile(potentialIndex);
                        tile._subTiles[potentialIndex] = subTile;
                    }

                    // The index only picks the quarter that holds the box's center. A box that
                    // straddles the split line fails this test and is kept at this tile.
                    if (!subTile.Area.ContainsInclusive(boundingBox))
                    {
                        break;
                    }

                    tile = subTile;
                }

                tile._items.Add(new QuadTreeItem(item, boundingBox));
            }

            private QuadTreeTile CreateSubTile(int potentialIndex)
            {
                return new QuadTreeTile(_quadTree, GetSubArea(Area, potentialIndex), _depth + 1);
            }

            /// <summary>
            /// Bit 1 is set when x is at or past the center and bit 2 when y is. For center (5,5)
            /// and item center (7,3), x gives 1 and y gives 0, so the index is 1.
            /// </summary>
            private static int GetPotentialIndex(Vector2 areaCenter, Vector2 itemCenter)
            {
                var dir = Vector2.zero;

                dir.x = itemCenter.x < areaCenter.x ? 0 : 1;
                dir.y = itemCenter.y < areaCenter.y ? 0 : 2;

                return (int)dir.x + (int)dir.y;
            }

            /// <summary>
            /// Mirrors GetPotentialIndex: an even index keeps the area's x and an index below 2
            /// keeps its y. For area (0,0,10,10) and index 1 this gives position (5,0) and size 5
            /// by 5.
            /// </summary>
            private static Rect GetSubArea(Rect area, int index)
            {
                Vector2 newSize = area.size * 0.5f;
                Vector2 newPos = new Vector2(
                    index % 2 == 0 ? area.x : area.x + newSize.x,
                    index < 2 ? area.y : area.y + newSize.y);

                return new Rect(newPos, newSize);
            }
        }
    }
}
