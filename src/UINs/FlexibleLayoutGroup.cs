/*
 * Lays out the group's children left to right in rows that wrap, all of the same height. Each
 * child keeps its own width, and its height is forced to CellHeight. Every layout pass calls
 * UpdateChilds. That method first rebuilds rowInfos in CalcRowInfos by packing the children into
 * the current inner width, then places each child row by row. The same pass saves the widest cell
 * and the total height of the rows as the group's min and preferred sizes, so a parent or fitter
 * can size the group to its rows. rectChildren must already be filled by the base horizontal input
 * pass, which Unity's layout system runs before the other three passes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FrameworkNs.UINs
{
    /// <summary>
    /// 横向宽度适配的LayoutGroup
    /// </summary>
    [AddComponentMenu("UI/FlexibleLayoutGroup", 32)]
    [ExecuteAlways]
    public class FlexibleLayoutGroup : LayoutGroup
    {
        [SerializeField]
        private float cellHeight;

        [SerializeField]
        private Vector2 spacing;

        /// <summary>
        /// Rebuilt on every UpdateChilds call. Each entry is an unbroken run of rectChildren, so
        /// rows never reorder children.
        /// </summary>
        private List<RowInfo> rowInfos = new List<RowInfo>();
        private float minVerticalSpace;
        private float minHorizontalSpace;

        /// <summary>
        /// 单元格高度
        /// </summary>
        public float CellHeight { get => cellHeight; set => SetProperty(ref cellHeight, value); }

        /// <summary>
        /// 单元格间距
        /// </summary>
        public Vector2 Spacing { get => spacing; set => SetProperty(ref spacing, value); }

        /// <summary>
        /// 行数
        /// </summary>
        public int RowCount { get => rowInfos.Count; }

        public override void CalculateLayoutInputHorizontal()
        {
            // The base call collects the active children into rectChildren. The vertical passes
            // and UpdateChilds reuse that list without refreshing it.
            base.CalculateLayoutInputHorizontal();
            UpdateChilds();

            // Min and preferred width are both the widest single cell plus padding, not a full
            // row, so a narrower group still fits every cell by wrapping into more rows.
            SetLayoutInputForAxis(minHorizontalSpace, minHorizontalSpace, -1, 0);
        }

        public override void CalculateLayoutInputVertical()
        {
            UpdateChilds();

            // Min and preferred height are padding plus all rows and the gaps between them. The
            // row count depends on the group's width at the time of this pass.
            SetLayoutInputForAxis(minVerticalSpace, minVerticalSpace, -1, 1);
        }

        public override void SetLayoutHorizontal()
        {
            UpdateChilds();
        }
        public override void SetLayoutVertical()
        {
            UpdateChilds();
        }

        /// <summary>
        /// 计算并设置 子节点坐标
        /// </summary>
        private void UpdateChilds()
        {
            minHorizontalSpace = 0;
            minVerticalSpace = 0;
            CalcRowInfos();//获取行数信息
            // Example: padding of 10 on the left and 10 on the right with a widest cell of 80
            // gives 100.001.
            minHorizontalSpace = padding.horizontal + minHorizontalSpace + 0.001f; //最大行宽
            // Example: 2 rows, CellHeight 40, spacing.y 5 and vertical padding 20 give 20 + 45 * 2
            // - 5 = 105, plus 0.001.
            minVerticalSpace = (padding.vertical + (cellHeight + spacing.y) * rowInfos.Count - spacing.y) + 0.001f;//最终高度

            if (rectChildren.Count <= 0) return;
            //所有行高
            float totalRowHeight = rowInfos.Count * cellHeight + (rowInfos.Count - 1) * spacing.y;
            //开始行坐标
            float startHeight = GetStartOffset(1, totalRowHeight);

            //记录坐标
            int rowInfosCount = rowInfos.Count;
            for (int rowInfoIndex = 0; rowInfoIndex < rowInfosCount; rowInfoIndex++)
            {
                var rowInfo = rowInfos[rowInfoIndex];
                //开始列坐标
                var startWidth = GetStartOffset(0, rowInfo.RowWidth);

                for (int cellIndex = 0; cellIndex < rowInfo.CellCount; cellIndex++)
                {
                    var currentChildIndex = cellIndex + rowInfo.StartIndex;
                    var rectT = rectChildren[currentChildIndex];

                    // Width is read back from the child rather than driven, so the child's own
                    // sizing sets its cell width.
                    float width    = rectT.sizeDelta.x;
                    float posX     = startWidth;
                    // Positions are distances from the group's top-left inner edge, as
                    // SetChildAlongAxis expects. GetStartOffset shifts the whole block and each
                    // row according to childAlignment.
                    float posY     = startHeight + (spacing.y + cellHeight) * rowInfoIndex;
                    //计算下一个列坐标
                    startWidth += width + spacing.x;

                    //设置坐标
                    SetChildAlongAxis(rectT, 0, posX);
                    SetChildAlongAxis(rectT, 1, posY);
                }
            }
        }

        private void CalcRowInfos()
        {
            rowInfos.Clear();

            int childrenCount = rectChildren.Count;
            if (childrenCount <= 0) return;

            // Inner width available to a row. Rows wrap against it, so resizing the group changes
            // the row count.
            float groupWidth = rectTransform.rect.size.x - padding.horizontal;

            RowInfo info = new RowInfo();

            for (int i = 0; i < childrenCount; i++)
            {
                var rectT = rectChildren[i];
                // Anchors, position and height are driven here, while width stays with the child.
                // Anchoring at the top-left corner matches the offsets used later when placing.
                m_Tracker.Add(this, rectT, DrivenTransformProperties.Anchors | DrivenTransformProperties.AnchoredPosition | DrivenTransformProperties.SizeDeltaY);
                rectT.anchorMin = Vector2.up;
                rectT.anchorMax = Vector2.up;

                var rectSizeDelta = rectT.sizeDelta;
                rectSizeDelta.y = cellHeight;
                rectT.sizeDelta = rectSizeDelta;
                var cellWidth = rectSizeDelta.x;
                minHorizontalSpace = Mathf.Max(minHorizontalSpace, cellWidth);//获取行宽
                // Wrap when the next cell would overflow, but only once the row already holds a
                // cell, so a cell wider than the group still gets a row of its own. Example: inner
                // width 200, spacing.x 10, three cells of 80: the width runs 90, then 180, then
                // 260 > 200 wraps, giving rows of 170 and 80.
                if (info.CellCount > 0 && info.RowWidth + cellWidth > groupWidth)
                {
                    // RowWidth carries a trailing spacing.x after each cell, and this removes it
                    // before the row is stored.
                    info.RowWidth -= spacing.x;
                    rowInfos.Add(info);

                    info.RowWidth = cellWidth + spacing.x;
                    info.StartIndex = i;
                    info.CellCount = 1;
                }
                else
                {
                    info.CellCount++;
                    info.RowWidth += cellWidth + spacing.x;
                }
            }
            // The last row is always added, and the clamp keeps its width at zero or more.
            info.RowWidth = Mathf.Max(info.RowWidth - spacing.x, 0);
            rowInfos.Add(info);
        }

        /// <summary>
        /// A value type, so adding info to rowInfos stores a copy and the same local can then be
        /// reset for the next row.
        /// </summary>
        private struct RowInfo
        {
            public int StartIndex;
            public int CellCount;
            public float RowWidth;
        }
    }
}
