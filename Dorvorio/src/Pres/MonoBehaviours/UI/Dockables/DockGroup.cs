/*
 * Lays out the UiBlock children of a RectTransform as a row or a column of docked panels, keeping
 * neighbour links and anchors in step. Init sets ContentAlignment and, by default, calls Refresh.
 * Refresh rebuilds the _blocks cache from the transform's children, dissolves a non-root group
 * left with fewer than two blocks, and otherwise sorts the blocks by world position, reorders
 * their siblings and links each one to its neighbours. The size queries, FixHoles and the
 * anchor-forcing methods all read _blocks as it stood at the last Refresh, so Refresh must run
 * after children change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Core.Managers.AppManagers;
using Dorvorio.Core.Util;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.UI.Dockables
{
    public class DockGroup : UiBlock
    {
        #region fields

        /// <summary>
        /// Cache of direct child UiBlocks, refilled by SetChildrenNeighbours; it can be stale until
        /// Refresh runs again.
        /// </summary>
        private readonly List<UiBlock> _blocks = new List<UiBlock>();

        #endregion

        #region props

        /// <summary>
        /// Returns the base AbsoluteMinSize, not the summed value from GetTotalMinSize.
        /// </summary>
        public override Vector2 MinimumSize => AbsoluteMinSize;

        public override UiManager.UiSectionRef SectionRef => UiManager.UiSectionRef.Group;

        /// <summary>
        /// Sorts non-null children left to right by anchorMin.x, or for columns by 1 - anchorMin.y,
        /// so anchorMin.y 0.6 (key 0.4) comes before 0.2 (key 0.8), i.e. top first. SectionSetting
        /// gets true only when no child is empty space.
        /// </summary>
        public override UiSectionRef[] SectionRefChildren => _blocks
            .Where(b => b != null).OrderBy(b =>
                ContentAlignment == AlignmentAxis.Horizontal
                    ? b.RectTr.anchorMin.x
                    : Mathf.Abs(1f - b.RectTr.anchorMin.y)).Select(b => b.SectionSetting(!HasEmpty))
            .ToArray();

        /// <summary>
        /// Checks direct children only; ContainsEmptySpace also searches nested groups.
        /// </summary>
        private bool HasEmpty => _blocks.HasAny(b => b.IsUiEmptySpace);

        public AlignmentAxis ContentAlignment { get; private set; }

        #endregion

        #region methods
        
        /// <summary>
        /// Custom constructor. 
        /// </summary>
        public DockGroup Init(AlignmentAxis alignmentDirection)
        {
            // Passes refresh true so children are collected and linked at once.
            return Init(alignmentDirection, true);
        }

        /// <summary>
        /// Custom constructor. 
        /// </summary>
        public DockGroup Init(AlignmentAxis alignmentDirection, bool refresh)
        {
            InitSaveSizeOnClick();
            
            ContentAlignment = alignmentDirection;

            // The docked-panels root keeps its own name; other groups are renamed after their
            // axis.
            if (this != UiManager.Instance.Canvases.MainCanvas.DockedPanelsRoot)
                switch (alignmentDirection)
                {
                    case AlignmentAxis.Horizontal:
                        name = "Horizontal group";
                        break;
                    case AlignmentAxis.Vertical:
                        name = "Vertical group";
                        break;
                }

            // With refresh false, _blocks keeps its old contents until Refresh is called, so size
            // queries and FixHoles do not see new children.
            if (refresh)
            {
                Refresh();
            }

            return this;
        }

        public void Refresh(bool testForRemoval = true)
        {
            SetChildrenNeighbours(testForRemoval);
        }

        /// <summary>
        /// Stretches the first and last cached blocks to the group's edges and zeroes every offset,
        /// so the anchors alone place each rect. Needs at least one cached block, since _blocks[0]
        /// on an empty list throws.
        /// </summary>
        public void FixHoles()
        {
            switch (ContentAlignment)
            {
                case AlignmentAxis.Horizontal:
                    // In a row the first block is pinned to the bottom-left corner and the last to
                    // the top-right. In a column the first gets the top-right corner and the last
                    // the bottom-left.
                    _blocks[0].RectTr.anchorMin = Vector2.zero;
                    _blocks.Last().RectTr.anchorMax = Vector2.one;
                    break;
                case AlignmentAxis.Vertical:
                    _blocks[0].RectTr.anchorMax = Vector2.one;
                    _blocks.Last().RectTr.anchorMin = Vector2.zero;
                    break;
            }

            foreach (var block in _blocks)
            {
                block.RectTr.ResetOffset();
            }
        }

        private void SetChildrenNeighbours(bool testForRemoval)
        {
            // Rebuilt in sibling order. Children without a UiBlock component are skipped.
            _blocks.Clear();
            foreach (RectTransform child in RectTr)
            {
                var block = child.GetComponent<UiBlock>();
                if (block)
                {
                    _blocks.Add(block);
                }
            }
            // When testForRemoval is set, a non-root group with no blocks destroys its GameObject.
            // With one block, it passes that block to ReplaceDockParent. Either way it returns
            // before linking. The root is exempt and links even zero or one child.
            if (_blocks.Count <= 1 & testForRemoval)
            {
                if (this != UiManager.Instance.Canvases.MainCanvas.DockedPanelsRoot)
                {
                    if (_blocks.Count == 0)
                    {
                        Destroy(gameObject);
                    }
                    else
                    {
                        _blocks[0].ReplaceDockParent();
                    }

                    return;
                }
            }

            // Sorts by ascending world x (left to right) or y (bottom to top). Each block's
            // neighbours are cleared and then set from adjacent entries: for A, B and C, B gets
            // left A and right C, A only right, and C only left. SetAsLastSibling in loop order
            // makes sibling order match the sort, so the next rebuild of _blocks follows it.
            var ordered = new UiBlock[0];
            switch (ContentAlignment)
            {
                case AlignmentAxis.Horizontal:
                    ordered = _blocks.OrderBy(block => block.transform.position.x).ToArray();
                    for (int i = 0; i < ordered.Length; i++)
                    {
                        ordered[i].ClearAllNeighbours();
                        ordered[i].transform.SetAsLastSibling();
                        if (i > 0) ordered[i].SetAlignBlock(ordered[i - 1], Alignment.Left);
                        if (i < ordered.Length - 1) ordered[i].SetAlignBlock(ordered[i + 1], Alignment.Right);
                    }
                    KeepChildBlocksMinSize(Alignment.Left);
                    break;

                case AlignmentAxis.Vertical:
                    // In a column the lower block becomes the Bottom neighbour and the higher one
                    // the Top neighbour.
                    ordered = _blocks.OrderBy(block => block.transform.position.y).ToArray();
                    for (int i = 0; i < ordered.Length; i++)
                    {
                        ordered[i].ClearAllNeighbours();
                        ordered[i].transform.SetAsLastSibling();
                        if (i > 0) ordered[i].SetAlignBlock(ordered[i - 1], Alignment.Bottom);
                        if (i < ordered.Length - 1) ordered[i].SetAlignBlock(ordered[i + 1], Alignment.Top);
                    }
                    KeepChildBlocksMinSize(Alignment.Left);
                    break;
            }
        }

        /// <summary>
        /// In a row, width is the sum of preferred widths and height is the tallest block. A column
        /// does the reverse. For 100x50 and 200x80 blocks, a row gives 300x80 and a column 200x130.
        /// An empty cache gives zero.
        /// </summary>
        public Vector2 GetTotalPreferredSize()
        {
            Vector2 retVal = Vector2.zero;

            float totalXpre = 0;
            float totalYPre = 0;
            float maxXPre = 0;
            float maxYPre = 0;

            foreach (var block in _blocks)
            {
                switch (ContentAlignment)
                {
                    case AlignmentAxis.Horizontal:
                        totalXpre += block.GetPreferredSize().x;
                        maxYPre = Mathf.Max(maxYPre, block.GetPreferredSize().y);
                        break;

                    case AlignmentAxis.Vertical:
                        maxXPre = Mathf.Max(maxXPre, block.GetPreferredSize().x);
                        totalYPre += block.GetPreferredSize().y;
                        break;
                }
            }

            if (ContentAlignment == AlignmentAxis.Vertical) totalXpre = maxXPre;
            if (ContentAlignment == AlignmentAxis.Horizontal) totalYPre = maxYPre;

            retVal += new Vector2(totalXpre, totalYPre);
            return retVal;
        }

        /// <summary>
        /// Same rule as GetTotalPreferredSize, applied to each block's GetMinSize.
        /// </summary>
        public Vector2 GetTotalMinSize()
        {
            Vector2 retVal = Vector2.zero;

            float totalXmin = 0;
            float totalYmin = 0;
            float maxXmin = 0;
            float maxYmin = 0;
            foreach (var block in _blocks)
            {
                switch (ContentAlignment)
                {
                    case AlignmentAxis.Horizontal:
                        totalXmin += block.GetMinSize().x;
                        maxYmin = Mathf.Max(maxYmin, block.GetMinSize().y);
                        break;

                    case AlignmentAxis.Vertical:
                        maxXmin = Mathf.Max(maxXmin, block.GetMinSize().x);
                        totalYmin += block.GetMinSize().y;
                        break;
                }
            }


            if (ContentAlignment == AlignmentAxis.Vertical) totalXmin = maxXmin;
            if (ContentAlignment == AlignmentAxis.Horizontal) totalYmin = maxYmin;

            retVal += new Vector2(totalXmin, totalYmin);
            return retVal;
        }
        
        /// <summary>
        /// Walks up DockParent links until a group with the requested axis is found, starting with
        /// this group. Returns null once a group has no DockParent.
        /// </summary>
        public DockGroup GetParent(AlignmentAxis axis)
        {
            if (ContentAlignment == axis) return this;
            if (!DockParent) return null;
            return DockParent.GetParent(axis);
        }
        
        
        public void KeepChildBlocksMinSize(Alignment direction)
        {
        }

        /// <summary>
        /// Splits the width evenly across full-height blocks: with 4 blocks div is 0.25, so block 2
        /// spans x anchors 0.5 to 0.75. Refresh(false) then relinks neighbours without dissolving
        /// the group.
        /// </summary>
        public void SimpleForceChildBlockSize()
        {
            if (_blocks == null)
            {
                return;
            }
            var div = 1f / _blocks.Count;
            for (var index = 0; index < _blocks.Count; index++)
            {
                var block = _blocks[index];
                block.RectTr.anchorMin = new Vector2(div * index, 0f);
                block.RectTr.anchorMax = new Vector2(div * (index + 1), 1f);
                block.RectTr.ResetOffset();
            }
            
            Refresh(false);
        }
        
        /// <summary>
        /// Leaves anchors alone when the summed minimum size exceeds the group's current size. In a
        /// row, dividor = totalMinX / Width, and the first block's right anchor is its min width /
        /// Width * dividor. With Width 400, total min 200 and a first min of 80, that gives 80 /
        /// 400 * 0.5 = 0.1. The last block is mirrored from 1. Nested groups are then processed
        /// recursively.
        /// </summary>
        public void ForceChildBlockSize()
        {
            print("ForceChildBlockSize()");
            float dividor = 1f;
            switch (ContentAlignment)
            {
                case AlignmentAxis.Horizontal:
                    var totalMinX = GetTotalMinSize().x;
                    if (totalMinX > Width) return;
                    
                    dividor = totalMinX / Width;
                    SetBlockAnchors(_blocks[0], 0f, 0f + _blocks[0].GetMinSize().x/Width*dividor);
                    SetBlockAnchors(_blocks[_blocks.Count - 1], 1f - _blocks[_blocks.Count - 1].GetMinSize().x/Width*dividor, 1f);
                    break;

                case AlignmentAxis.Vertical:
                    var totalMinY = GetTotalMinSize().y;
                    if (totalMinY > Height) return;
                    
                    dividor = totalMinY / Height;
                    break;
            }

            foreach (var block in _blocks)
            {
                // Recurses only into children that are themselves DockGroups. It is reached only
                // when the early return above was not taken.
                if (block is DockGroup) block.GetComponent<DockGroup>().ForceChildBlockSize();
            }
        }

        /// <summary>
        /// Changes only the coordinate along the group's axis and keeps the other axis from the
        /// current anchors.
        /// </summary>
        void SetBlockAnchors(UiBlock block, float min, float max)
        {
            switch (ContentAlignment)
            {
                case AlignmentAxis.Horizontal:
                    block.RectTr.anchorMin = new Vector2(min, block.RectTr.anchorMin.y);
                    block.RectTr.anchorMax = new Vector2(max, block.RectTr.anchorMax.y);
                    break;

                case AlignmentAxis.Vertical:
                    block.RectTr.anchorMin = new Vector2(block.RectTr.anchorMin.x, min);
                    block.RectTr.anchorMax = new Vector2(block.RectTr.anchorMax.x, max);
                    break;
            }
        }
        
        /// <summary>
        /// Depth-first search through nested groups that stops at the first empty-space block
        /// found.
        /// </summary>
        public bool ContainsEmptySpace()
        {
            foreach (var block in _blocks)
            {
                if (block.IsUiEmptySpace) return true;
                if (block is DockGroup dockGroup2 && dockGroup2.ContainsEmptySpace()) return true;
            }

            return false;
        }

        #endregion
    }
}
