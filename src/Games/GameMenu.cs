namespace ITCrowdGame.Games
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	
	/// <summary>
	/// Scrolling game menu: drags move the list, and a release keeps some momentum that slows by 1
	/// px per frame.
	/// </summary>
	public class GameMenu : GameBase
	{
		Menu Menu;
		float MouseMenuOffset;
		float MenuOffset;
		Point StartDragMousePosition = new Point();
		Point PreviousMousePosition = new Point();
		Point MouseSpeed = new Point();
		readonly Font ItemFont = new Font(FontFamily.GenericSerif, 30, FontStyle.Bold);
		readonly SolidBrush ItemBrush = new SolidBrush(Color.Blue);
		
		public GameMenu(Menu menu)
		{
			Menu = menu;
		}
		
		public override GameProperties Properties
		{
			// A new properties object is built on each read, fixed at 50 FPS.
			get { var p = new GameProperties(); p.FPS = 50; return p; }
		}
		
		protected override void OnPaintInBuffer(PaintEventArgs e)
		{
			MenuOffset += MouseSpeed.Y;
			// The offset wraps at twice the height so a long fling does not grow without limit.
			MenuOffset %= 2 * Height;
			if (MouseSpeed.Y != 0)
				MouseSpeed.Y = MouseSpeed.Y - System.Math.Sign(MouseSpeed.Y);
			
			e.Graphics.Clear(Color.Black);
			
			for(var i = 0 ; i < Menu.MenuItems.Count ; i++)
			{
				var item = Menu.MenuItems[i] as GameMenuItem;
				if (item == null)
					continue;
				
				// Items are 50 px apart and wrap around the screen height.
				float offsetText = RowTop(i);
				e.Graphics.DrawString(item.Text, ItemFont, ItemBrush, 5, offsetText);
			}
		}
		
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			
			StartDragMousePosition.X = e.X;
			StartDragMousePosition.Y = e.Y;
			MouseSpeed = new Point();
		}
		
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			// A touch screen only sends moves while pressed; a mouse also sends them while it
			// hovers, and those are no drag.
			if (e.Button == MouseButtons.None)
				return;
			
			// Speed is only updated when both coordinates changed and a previous point exists; the
			// (0,0) reset value means no previous point.
			if (PreviousMousePosition.X != 0 && PreviousMousePosition.Y != 0 && PreviousMousePosition.Y != e.Y && PreviousMousePosition.X != e.X)
			{
				MouseSpeed.X = e.X - PreviousMousePosition.X;
				MouseSpeed.Y = e.Y - PreviousMousePosition.Y;
			}
			PreviousMousePosition.X = e.X;
			PreviousMousePosition.Y = e.Y;
			
			MouseMenuOffset = e.Y - StartDragMousePosition.Y;
		}
		
		protected override void OnMouseUp(MouseEventArgs e)
		{	
			base.OnMouseUp(e);
			MenuOffset += MouseMenuOffset;
			PreviousMousePosition = new Point();
			MouseMenuOffset = 0;
		}
		
		/// <summary>
		/// Where row i is drawn: 50 px apart, scrolled, and wrapped into [0, Height) both ways.
		/// </summary>
		float RowTop(int i)
		{
			return ((i*50 + MenuOffset + MouseMenuOffset) % Height + Height) % Height;
		}
		
		public event EventHandler OnSelectGame;
		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			
			// The pressed row is the one drawn under the drag start: 50 px high, where RowTop
			// places it for OnPaintInBuffer.
			int selectedIndex = -1;
			for(var i = 0 ; i < Menu.MenuItems.Count ; i++)
			{
				float offsetText = RowTop(i);
				if (StartDragMousePosition.Y >= offsetText && StartDragMousePosition.Y < offsetText + 50)
					selectedIndex = i;
			}
			
			if (selectedIndex >= 0 && selectedIndex < Menu.MenuItems.Count && OnSelectGame != null)
				OnSelectGame(Menu.MenuItems[selectedIndex], e);
		}
	}
}
