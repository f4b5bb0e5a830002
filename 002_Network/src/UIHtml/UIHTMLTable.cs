/*
 * Lays out an HTML table as a grid of td cells, with Column objects giving a view down each
 * column. Create parses the tr and td children into the grid and then builds the columns. The
 * table width is its style width, or else the sum of its column widths capped at the available
 * width. AdjustWidthForChilds then shrinks or widens the columns until they sum to the table
 * width, and gives every cell in a column one shared width. Each row is made one height, and
 * placement stacks the rows downward with cells left to right before aligning the whole block.
 */
using System;
using System.Collections.Generic;
using HtmlAgilityPack;
using UnityEngine;

namespace UIHtml
{
	public class UIHTMLTable : UIHTMLNode
	{
		private class Column
		{
			/// <summary>
			/// Rows shorter than the column index are skipped, so a column can hold fewer cells
			/// than the grid has rows.
			/// </summary>
			public Column(List<List<UIHTMLTd>> _Grid, int _ColIndex)
			{
				this.Index = _ColIndex;
				this.TdList = new List<UIHTMLTd>();
				for (int i = 0; i < _Grid.Count; i++)
				{
					if (_ColIndex < _Grid[i].Count)
					{
						this.TdList.Add(_Grid[i][_ColIndex]);
					}
				}
			}
			
			public int Index { get; private set; }
			
			public List<UIHTMLTd> TdList { get; private set; }
			
			/// <summary>
			/// The widest cell sets the column width; an empty column gives 0.
			/// </summary>
			public float GetWidth()
			{
				float maxWidth = 0f;
				foreach (UIHTMLTd current in this.TdList)
				{
					maxWidth = Mathf.Max(maxWidth, current.Width);
				}
				return maxWidth;
			}
			
			public void AdjustColumnWidth(float _Width)
			{
				foreach (UIHTMLTd current in this.TdList)
				{
					current.Width = _Width;
				}
			}
		}
		
		private DOM m_DOM;
		
		private List<List<UIHTMLTd>> m_TdGrid = new List<List<UIHTMLTd>>();
		
		private List<UIHTMLTable.Column> m_Columns = new List<UIHTMLTable.Column>();
		
		public UIHTMLTable()
		{
		}
		
		/// <summary>
		/// The DOM is stored before parsing because ParseTr hands m_DOM to each cell. Columns can
		/// only be built once the grid is filled.
		/// </summary>
		public static T Create<T>(UINode _Group, HtmlNode _TableNode, DOM _DOM)where T : UIHTMLTable
		{
			T t = UITools.CreateObject<T>(_Group, "htmltable");
			t.Create(new Rect(0f, 0f, 0f, 0f));
			t.m_DOM = _DOM;
			t.InitDefaultParams(_TableNode, _DOM);
			t.ParseChilds(_TableNode);
			t.MakeColumns();
			return t;
		}
		
		/// <summary>
		/// The column count comes from the first row only; cells past that count in longer rows
		/// belong to no column.
		/// </summary>
		private void MakeColumns()
		{
			if (this.m_TdGrid.Count > 0)
			{
				for (int i = 0; i < this.m_TdGrid[0].Count; i++)
				{
					this.m_Columns.Add(new UIHTMLTable.Column(this.m_TdGrid, i));
				}
			}
		}
		
		/// <summary>
		/// For right alignment the row is reversed, so the first td ends up at the right when
		/// placement runs left to right. Childs and the grid share this order.
		/// </summary>
		protected void AddRow(List<UIHTMLTd> _TdList, ALIGN _Align)
		{
			if (_Align == ALIGN.RIGHT)
			{
				_TdList.Reverse();
			}
			foreach (UIHTMLTd current in _TdList)
			{
				this.Childs.Add(current);
			}
			this.m_TdGrid.Add(_TdList);
		}
		
		/// <summary>
		/// Only direct tr children are read; other elements and anything nested in them are
		/// ignored.
		/// </summary>
		protected virtual void ParseChilds(HtmlNode _HtmlNode)
		{
			foreach (HtmlNode current in _HtmlNode.ChildNodes)
			{
				if (current.Name == "tr")
				{
					this.AddRow(this.ParseTr(current), this.NodeStyle.Align);
				}
            }
        }
		
		/// <summary>
		/// Only td children become cells, and each cell is created under this table.
		/// </summary>
		protected List<UIHTMLTd> ParseTr(HtmlNode _TrNode)
		{
			List<UIHTMLTd> list = new List<UIHTMLTd>();
			foreach (HtmlNode current in _TrNode.ChildNodes)
			{
				if (current.Name == "td")
				{
					UIHTMLTd uIHTMLTd = UIHTMLTd.Create(this, current, this.m_DOM);
					list.Add(uIHTMLTd);
				}
			}
			return list;
		}
		
		/// <summary>
		/// A non-zero style width wins. Otherwise columns 100 and 150 wide with 200 available give
		/// 200.
		/// </summary>
		protected override float CalcWidth(float _MaxAvaibleWidth)
		{
			if (this.NodeStyle.Width != 0f)
			{
				return this.NodeStyle.Width;
			}
			float totalWidth = 0f;
			foreach (UIHTMLTable.Column current in this.m_Columns)
			{
				totalWidth += current.GetWidth();
			}
			return Mathf.Min(_MaxAvaibleWidth, totalWidth);
		}
		
		/// <summary>
		/// Each row counts its tallest cell: rows with tallest cells of 30 and 40 give 70.
		/// </summary>
		protected override float CalcHeight(float _Width)
		{
			if (this.NodeStyle.Height != 0f)
			{
				return this.NodeStyle.Height;
            }
            
			float totalHeight = 0f;
			foreach (List<UIHTMLTd> row in this.m_TdGrid)
			{
				float rowHeight = 0f;
				foreach (UIHTMLTd cell in row)
				{
					rowHeight = Mathf.Max(rowHeight, cell.Height);
				}
				totalHeight += rowHeight;
			}
			return totalHeight;
        }
        
		protected override void AdjustWidthForChilds()
		{
			// Adjust columns, shrink them in order that the whole table will to fit
			
			float overdraft = this.GetOverdraft();
			
			// Each round cuts every column tied for widest by the overdraft split between them and
			// rounded up. Columns 150 and 100 in a table 200 wide lose 50 from the first column,
			// giving 100 and 100. Rounding up can overshoot, and the free-space step below hands
			// back the surplus.
			while (overdraft > 0)
			{
				float maxWidth = this.GetMaxColumnWidth();
				
				List<Column> maxWidthColumns = this.GetAllColumnWhereWidthIsEqualTo(maxWidth);
				

				if (maxWidthColumns.Count == 0)
					break;
				
				float sub = Mathf.Ceil(overdraft / maxWidthColumns.Count);
				
				foreach (Column col in maxWidthColumns)
					col.AdjustColumnWidth(col.GetWidth() - sub);
				
				overdraft = this.GetOverdraft();
			}

			// Table 300 wide with columns 100 and 100 has 100 free, so each column gains 50.
			float free = -this.GetOverdraft();
			if (free > 0 && this.m_Columns.Count > 0)
			{
				foreach (Column col in this.m_Columns)
                     col.AdjustColumnWidth(col.GetWidth() + free / this.m_Columns.Count);
			}
			
			// Writes each column's own width back to all its cells, so a column's cells share one
			// width even when nothing was shrunk or widened.
			foreach (Column col in this.m_Columns)
                col.AdjustColumnWidth(col.GetWidth());
		}
		
		/// <summary>
		/// Each row's cells are all set to the largest DirtyHeight in that row.
		/// </summary>
		protected override void AdjustHeightForChilds()
		{
			for (int i = 0; i < this.m_TdGrid.Count; i++)
			{
				this.AdjustRowHeight(i, this.GetRowHeight(i));
			}
		}
		
		/// <summary>
		/// Cells are reset to the origin with their current size; their position comes later from
		/// Offset.
		/// </summary>
		public override void CalcRectForChilds()
		{
			foreach (List<UIHTMLTd> row in this.m_TdGrid)
			{
				foreach (UIHTMLTd cell in row)
				{
					cell.Rect = new Rect(0f, 0f, cell.Width, cell.Height);
				}
			}
		}
		
		/// <summary>
		/// Cells 80 and 120 wide, with heights 20 and 35, sit at (0,0) and (80,0), and the next row
		/// starts at y 35.
		/// </summary>
		protected override void UpdateChildNodesPlacementsInternal()
		{
			float rowY = 0f;
			foreach (List<UIHTMLTd> row in this.m_TdGrid)
			{
				UIHTMLTd tallestCell = null;
				foreach (UIHTMLTd cell in row)
				{
					if (tallestCell.IsNULL())
					{
						tallestCell = cell;
					}
					tallestCell = ((cell.Height <= tallestCell.Height) ? tallestCell : cell);
				}
				float cellX = 0f;
				foreach (UIHTMLTd cell in row)
				{
					cell.Offset = new Vector2(cellX, rowY);
					cellX += cell.Width;
				}
				// A row without cells adds no height.
				rowY += tallestCell.IsNULL() ? 0f : tallestCell.Height;
			}
			this.AdjustAlign();
		}
		
		private float GetRowHeight(int _Index)
		{
			float rowHeight = 0f;
			foreach (UIHTMLTd current in this.m_TdGrid[_Index])
			{
				rowHeight = Mathf.Max(rowHeight, current.DirtyHeight);
			}
			return rowHeight;
		}
		
		private void AdjustRowHeight(int _Index, float _Height)
		{
			foreach (UIHTMLTd current in this.m_TdGrid[_Index])
			{
				current.Height = _Height;
			}
        }
        
		/// <summary>
		/// Sorts a copy in descending order so that m_Columns keeps its order; with no columns this
		/// returns 0.
		/// </summary>
		private float GetMaxColumnWidth()
		{
			List<UIHTMLTable.Column> list = new List<UIHTMLTable.Column>(this.m_Columns);
			list.Sort((UIHTMLTable.Column _A, UIHTMLTable.Column _B) => -_A.GetWidth().CompareTo(_B.GetWidth()));
			
			if (list.Count > 0)
			{
				return list[0].GetWidth();
			}
			
			return 0f;
		}
		
		private List<UIHTMLTable.Column> GetAllColumnWhereWidthIsEqualTo(float _Width)
		{
			// Exact float equality works here because both sides come from the same GetWidth
			// values.
			return this.m_Columns.FindAll((UIHTMLTable.Column _Column) => _Column.GetWidth() == _Width);
		}
		
		/// <summary>
		/// A positive result means the columns are wider than the table; a negative one means there
		/// is spare width.
		/// </summary>
		private float GetOverdraft()
		{
			float totalWidth = 0f;
			foreach (UIHTMLTable.Column current in this.m_Columns)
			{
				totalWidth += current.GetWidth();
			}
			return totalWidth - this.Width;
		}
	}
}
