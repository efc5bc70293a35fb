/*
 * Runs a tunnel game steered by a G-sensor or mouse-emulated tilt: the player stays at the screen
 * centre while the tunnel scrolls by the tilt vector, scoring as long as the shifted point stays
 * inside and ending the game when it leaves. The tunnel is built from a level string of direction
 * character pairs into one point array, with one wall filled from the front and its partner wall
 * from the back at index Length - i - 1, so reading a slice of both gives a closed outline. Each
 * paint finds the segment nearest the position, copies a window of both walls around it into
 * screen coordinates, draws it and tests the tilted point against it. A resize resets the position
 * and rebuilds the tunnel.
 */
namespace ITCrowdGame.Games.Fall {
    using System;
    using System.Drawing;
    using Microsoft.WindowsMobile.DirectX;
    using System.Windows.Forms;
    using ITCrowdGame.UI;
    using GCraoLib.Media.Imaging;

    public class Fall : GameBase
    {
		private static readonly GameProperties _properties = new GameProperties
		                                                     	{
		                                                     		Name = "Fall",
		                                                     		DoubleBuffer = true,
		                                                     		GSensorEqNavigation = false,
		                                                     		GSensor_EmulationByMouse = GameProperties.GSensor_Emulation.XY,
		                                                     		GSensorRequired = false,
		                                                     		GSensorCompatible = true,
		                                                     		TouchCompatible = true,
		                                                     		TouchRequired = true
		                                                     	};
		
		/// <summary>
		/// Number of segments per wall: the 800-point array holds 400 for the first wall at 0..399
		/// and the second wall mirrored from 799 down.
		/// </summary>
		private const double _tunnelLength = 400;
        private const double _tunnelOscillation = 50;
		private const double _tunnelAmplitude = 18;
		private const double _tunnelWidth = 50;

        /// <summary>
        /// Segment i of the first wall pairs with index 799 - i on the other wall.
        /// </summary>
        private readonly Point[] _tunnel = new Point[800];
        private int _zoomFactor = 6;
        private readonly Pen _penTunnel = new Pen(Color.Green, 3);
        private Point _position = new Point();
		/// <summary>
		/// Index of the first-wall point nearest the position, refreshed on each paint by
		/// UpdateClosestSegment.
		/// </summary>
		private int _currentSegment = 3;
		private Person _moss;
		private int numberOfSegmentVisible = 60;
		
        public override GameProperties Properties
		{
			get { return _properties; }
		}
		
		protected override void OnLoad(object sender, EventArgs e)
		{
			base.OnLoad(sender, e);
			// The tunnel starts from ScreenCenter: it is built now that base.OnLoad has sized the
			// control, and again on each Resize.
			Resize += Fall_Resize;
			Fall_Resize(this, e);
			_moss = new Person(Charater.Moss);
		}
		
		/// <summary>
		/// Ignores its level argument and always reads FallLevel1, a string of character pairs (X
		/// direction, then Y direction, each '-', '0' or '+'). Segments 0 to 5 start 25 px left of
		/// screen centre at the top and step straight down by 50, their partners 50 px to the
		/// right; the loop then pairs each string pair from index 2 with the one before it and
		/// writes from segment 3 onward, replacing the fixed segments from 3 on.
		/// </summary>
		private void GenerateTunnel(int level)
		{
			var code = FallResources.FallLevel1;

            SetTunnelSegment(0, new Point(ScreenCenter.X - 25, 0), '0', '+');
            SetTunnelSegment(1, '0', '+', '0', '+');
            SetTunnelSegment(2, '0', '+', '0', '+');
            SetTunnelSegment(3, '0', '+', '0', '+');
            SetTunnelSegment(4, '0', '+', '0', '+');
            SetTunnelSegment(5, '0', '+', '0', '+');
            var codeIndex = 2;
            int tunnelIndex = 3;
            while (codeIndex < code.Length)
            {
                SetTunnelSegment(tunnelIndex, code[codeIndex], code[codeIndex + 1], code[codeIndex - 2], code[codeIndex - 1]);
                codeIndex += 2;
                tunnelIndex++;
            }
		}
		
        /// <summary>
        /// Computes the point from the previous segment, then stores it together with its partner
        /// on the other wall.
        /// </summary>
        private void SetTunnelSegment(int iTunnel, char directionX, char directionY, char prevDirectionX, char prevDirectionY)
		{
			Point newP = ComputeNewSegmentPosition(iTunnel, directionX, directionY, prevDirectionX, prevDirectionY);
			SetTunnelSegment(iTunnel, newP, directionX, directionY);
		}

        /// <summary>
        /// Per axis, '-' subtracts 50 from the previous segment's coordinate, '0' keeps it and '+'
        /// adds 50; any other character leaves that axis at 0. The previous segment must already be
        /// set, so segments are built in increasing order.
        /// </summary>
        private Point ComputeNewSegmentPosition(int iTunnel, char directionX, char directionY, char prevDirectionX, char prevDirectionY)
		{
			var newP = new Point();
            switch (directionX)
            {
                case '-':
				    newP.X = _tunnel[iTunnel - 1].X - 50; break;
                case '0':
                    newP.X = _tunnel[iTunnel - 1].X; break;
                case '+':
					newP.X = _tunnel[iTunnel - 1].X + 50; break;
			}

            switch (directionY)
            {
                case '-':
					newP.Y = _tunnel[iTunnel - 1].Y - 50; break;
                case '0':
					newP.Y = _tunnel[iTunnel - 1].Y; break;
                case '+':
					newP.Y = _tunnel[iTunnel - 1].Y + 50; break;
			}

            // Four diagonal-after-diagonal turns undo one axis so the step becomes straight: e.g.
            // previous point (100,200) and pair "--" after "-+" give X 50, Y 150, then Y += 50
            // gives (50,200). Other combinations keep the full step.
            switch (directionX + directionY.ToString())
            {
            case "--":
                switch (prevDirectionX + prevDirectionY.ToString())
                {
                case "-+":
                    newP.Y += 50; break;
            	}break;
            case "+-":
                switch (prevDirectionX + prevDirectionY.ToString())
                {
                case "--":
                    newP.X -= 50; break;
            	}break;
            case "++":
                switch (prevDirectionX + prevDirectionY.ToString())
                {
                case "+-":
                    newP.Y -= 50; break;
            	}break;
            case "-+":
                switch (prevDirectionX + prevDirectionY.ToString())
                {
                case "++":
                    newP.X += 50; break;
            	}break;
			}
			return newP;
		}
		
        /// <summary>
        /// Stores the point at iTunnel and its partner at Length - iTunnel - 1, placed 50 px to the
        /// side of the direction of travel; e.g. heading straight down ('0','+') from (95,50) puts
        /// the partner at (145,50). A ',' Y character, or '0','0', writes no partner and leaves
        /// that slot as it was.
        /// </summary>
        private void SetTunnelSegment(int iTunnel, Point newP, char directionX, char directionY)
        {
            _tunnel[iTunnel].X = newP.X;
            _tunnel[iTunnel].Y = newP.Y;

            switch (directionX)
            {
                case '-':
                    switch (directionY)
                    {
                        case ',':
                            return;
                        case '-':
                            _tunnel[_tunnel.Length - iTunnel - 1].X = newP.X;
                            _tunnel[_tunnel.Length - iTunnel - 1].Y = newP.Y + 50;
                            return;
                        case '0':
                            _tunnel[_tunnel.Length - iTunnel - 1].X = newP.X;
                            _tunnel[_tunnel.Length - iTunnel - 1].Y = newP.Y + 50;
                            return;
                        case '+':
                            _tunnel[_tunnel.Length - iTunnel - 1].X = newP.X + 50;
                            _tunnel[_tunnel.Length - iTunnel - 1].Y = newP.Y;
                            return;
                    }
                    return;
               case '0':
                    switch (directionY)
                    {
                        case ',':
                        case '0':
                            return;
                        case '-':
                            _tunnel[_tunnel.Length - iTunnel - 1].X = newP.X - 50;
                            _tunnel[_tunnel.Length - iTunnel - 1].Y = newP.Y;
                            return;
                        case '+':
                            _tunnel[_tunnel.Length - iTunnel - 1].X = newP.X + 50;
                            _tunnel[_tunnel.Length - iTunnel - 1].Y = newP.Y;
                            return;
                    }
                    return;
                case '+':
                    switch (directionY)
                    {
                        case ',':
                            return;
                        case '-':
                            _tunnel[_tunnel.Length - iTunnel - 1].Y = newP.Y;
                            _tunnel[_tunnel.Length - iTunnel - 1].X = newP.X - 50;
                            return;
                        case '0':
                            _tunnel[_tunnel.Length - iTunnel - 1].Y = newP.Y - 50;
                            _tunnel[_tunnel.Length - iTunnel - 1].X = newP.X;
                            return;
                        case '+':
                            _tunnel[_tunnel.Length - iTunnel - 1].Y = newP.Y - 50;
                            _tunnel[_tunnel.Length - iTunnel - 1].X = newP.X;
                            return;
                    }
                    return;
            }
        }
		
		/// <summary>
		/// Draws the visible walls and the figure at the centre; unless paused, the position then
		/// advances by the tilt when the tilt is at least 1 long.
		/// </summary>
		protected override void OnPaintInBuffer(PaintEventArgs e)
		{
            var g = e.Graphics;
		    Point[] tunnelToDraw = GetVisibleTunnelSegments();

            g.Clear(Color.DarkGreen);
            g.DrawLines(_penTunnel, tunnelToDraw);
			_moss.DrawRotated(Math.Atan2(-GVector.X, GVector.Y), ScreenCenter, g);
			
			if (Paused)
				return;

            // The step is tested before it is taken: the centre shifted by the tilt must lie
            // inside the visible outline, otherwise the game ends. The score grows by four times
            // the tilt length, e.g. a length of 2.5 adds 10.
            if (GVector.Length >= 1)
            {
                var ball = ScreenCenter;
                ball.Offset((int)GVector.X, (int)GVector.Y);

                if (Polygon.InPolygon(ball, tunnelToDraw))
                {
                    _position.Offset((int)GVector.X, (int)GVector.Y);
                    Score += (int)(GVector.Length * 4);
                }
                else
                    GameOver(true);
            }
		}

	    /// <summary>
	    /// Builds one closed outline from a window of segments around the nearest one: the front of
	    /// the result takes points i and i+1 of the first wall, the back takes the mirrored points
	    /// of the other wall in reverse, so walking the array goes along one wall and back along
	    /// the other. Each point is shifted by centre minus position, which puts the position at
	    /// screen centre.
	    /// </summary>
	    private Point[] GetVisibleTunnelSegments()
	    {
            UpdateClosestSegment();

	        // Enough segments to span twice the screen height in zoom steps; e.g. Height 320 gives
	        // (53 + 2) * 2 = 110, so 55 on each side of the current segment.
	        numberOfSegmentVisible = (Height / _zoomFactor + 2) * 2;
	        // Two slots per window index, so the front and back halves meet exactly; e.g. current
	        // segment 10 with 110 visible gives the window 0..66 and a length of 2 * (66 - 0 + 2)
	        // = 136, the front filling 0..67 and the back 68..135.
	        var res =
	            new Point[2 * ((int)Math.Min(_currentSegment + numberOfSegmentVisible / 2 + 1, _tunnelLength - 1) -
	                           Math.Max(_currentSegment - numberOfSegmentVisible / 2, 0) + 2)];
	        var xOffset = -_position.X + ScreenCenter.X;
			var yOffset = -_position.Y + ScreenCenter.Y;
			int j = 0;
			for (int i = Math.Max(_currentSegment - (numberOfSegmentVisible / 2), 0); i <= Math.Min(_currentSegment + (numberOfSegmentVisible / 2) + 1, _tunnelLength - 1); i++)
			{
				res[j] = _tunnel[i];
				res[j + 1] = _tunnel[i + 1];
				res[res.Length - j - 1] = _tunnel[_tunnel.Length - i - 1];
				res[res.Length - j - 2] = _tunnel[_tunnel.Length - i - 2];

				res[j].Offset(xOffset, yOffset);
				res[j + 1].Offset(xOffset, yOffset);
				res[res.Length - j - 1].Offset(xOffset, yOffset);
				res[res.Length - j - 2].Offset(xOffset, yOffset);
				j++;
			}
		    return res;
		}
		
		/// <summary>
		/// Linear search over the 400 points of the first wall for the one nearest the position;
		/// points 1000 px or more away are never picked, so if none is closer the previous index
		/// stays.
		/// </summary>
		private void UpdateClosestSegment()
		{
			float minLength = 1000;
			Vector2 v;
			
			for (int i = 0; i < _tunnelLength; i++)
			{
				v = new Vector2(_tunnel[i].X, _tunnel[i].Y);
				v.Subtract(new Vector2(_position.X, _position.Y));
				if (v.Length() < minLength)
				{
					_currentSegment = i;
					minLength = v.Length();
				}
			}
		}

	    /// <summary>
	    /// Recentres the position and rebuilds the tunnel from the new screen centre, so a resize
	    /// starts the course again from its top.
	    /// </summary>
	    private void Fall_Resize(object sender, EventArgs e)
		{
			_position = ScreenCenter;
			GenerateTunnel(1);
		}
    }
}
