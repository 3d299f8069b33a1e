// Stand-in for the host SDK's skinned list: a list of skinListboxItem drawn one row each. Removing
// an item leaves SelectedIndex as it was, for the caller to correct.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace centrafuse.Plugins.CFControls
{
	public class skinListboxItem
	{
		public string text;
		public string value;

		public skinListboxItem(string text, string value)
		{
			this.text = text;
			this.value = value;
		}

		public string Value
		{
			get { return value; }
		}
	}

	public class skinListbox : Control
	{
		public enum PagingDirection { UP, DOWN }

		private const int RowHeight = 30;
		public List<skinListboxItem> Items = new List<skinListboxItem>();
		public event EventHandler SelectedIndexChanged;
		public event KeyEventHandler ListKeyDown;
		private int selectedIndex = -1;
		private PagingDirection direction;
		private Timer pager = new Timer();

		public skinListbox()
		{
			BackColor = Color.White;
			DoubleBuffered = true;
			pager.Interval = 300;
			pager.Tick += delegate { page(); };
		}

		public int SelectedIndex
		{
			get { return selectedIndex; }
			set
			{
				selectedIndex = value;
				Invalidate();
				if (SelectedIndexChanged != null)
				{
					SelectedIndexChanged(this, EventArgs.Empty);
				}
			}
		}

		public skinListboxItem SelectedItem
		{
			get { return selectedIndex >= 0 && selectedIndex < Items.Count ? Items[selectedIndex] : null; }
		}

		public void ClearList()
		{
			Items.Clear();
			Invalidate();
		}

		/// <summary>Moves a page at once, then a page at every tick until stopPaging.</summary>
		public void startPaging(PagingDirection direction)
		{
			this.direction = direction;
			page();
			pager.Start();
		}

		public void stopPaging()
		{
			pager.Stop();
		}

		private void page()
		{
			int rows = Math.Max(1, Height / RowHeight);
			int index = selectedIndex + (direction == PagingDirection.UP ? -rows : rows);
			SelectedIndex = Math.Max(0, Math.Min(Items.Count - 1, index));
		}

		private int firstRow()
		{
			return Math.Max(0, selectedIndex - Math.Max(1, Height / RowHeight) + 1);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			for (int i = firstRow(), y = 0; i < Items.Count && y < Height; i++, y += RowHeight)
			{
				if (i == selectedIndex)
				{
					e.Graphics.FillRectangle(SystemBrushes.Highlight, 0, y, Width, RowHeight);
				}
				e.Graphics.DrawString(Items[i].text, Font, i == selectedIndex ? SystemBrushes.HighlightText : SystemBrushes.ControlText, 4, y + 6);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			Focus();
			int index = firstRow() + e.Y / RowHeight;
			if (index < Items.Count)
			{
				SelectedIndex = index;
			}
			base.OnMouseDown(e);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			return true;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (ListKeyDown != null)
			{
				ListKeyDown(this, e);
			}
			base.OnKeyDown(e);
		}
	}
}
