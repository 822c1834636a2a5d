/*
 * Draws a service desk's stage workflow as a left-to-right diagram image and can emit a matching
 * HTML image map. StageRenderer.CreateGraph reads the stages and transitions for one desk and
 * partition and links each Stage node to the stages it moves to. It then calls AssignLevels from
 * the Begin stages, which groups nodes into columns kept in levelNodes. The first read of Image
 * measures every node, lays out columns and rows, and paints ellipses, text and edge lines. SaveAs
 * and CreateHtmlMap rely on that layout, so CreateGraph must run before Image is first read, and
 * CreateHtmlMap after it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Drawing;
using System.Data;
using System.Collections;
using System.Drawing.Drawing2D;
using Pridavex.Model;

using Hermes;
using ServiceDesk.Common;

namespace Pridavex.ServiceDesk {
	/// <summary>
	/// Graph node with a display name, optional text lines drawn under it and outgoing edges;
	/// inputs counts incoming edges, and Level 0 means the node is not yet placed in a column.
	/// </summary>
	public class RenderNode {
		private string name;
		private List<RenderNode> children;
		private List<string> labels;
		public int inputs = 0;
		public int Level = 0;
		public bool Visited = false;
		/// <summary>
		/// LayoutRectangle and Size are filled only while the image is built; before that they hold
		/// default empty values.
		/// </summary>
		public RectangleF LayoutRectangle;
		public SizeF Size;

		protected void SetName(string name) {
			this.name = name;
		}

		protected void AddLabel(string text) {
			if (labels == null) labels = new List<string>();
			labels.Add(text);
		}

		/// <summary>
		/// Records a directed edge and increments the child's incoming count, which the same-column
		/// arrow direction and the input sort use; adding the same child twice gives two edges and
		/// counts twice.
		/// </summary>
		public void AddChild(RenderNode child) {
			if (children == null) children = new List<RenderNode>();
			children.Add(child);
			child.inputs++;
		}

		public bool HasChildren {
			get {
				return children != null && children.Count > 0;
			}
		}

		public bool HasLabels {
			get {
				return labels != null && labels.Count > 0;
			}
		}

		public string Name {
			get { return name; }
		}

		/// <summary>
		/// Returns a fresh array copy, or null rather than an empty array when no edge was ever
		/// added, so callers check HasChildren first.
		/// </summary>
		public RenderNode[] Children {
			get { 
				if (children == null) return null;
				return children.ToArray();
			}
		}

		public string[] Labels {
			get {
				if (labels == null) return null;
				return labels.ToArray();
			}
		}

		/// <summary>
		/// Base nodes have no link, so CreateHtmlMap writes an empty HREF for them.
		/// </summary>
		public virtual string HyperLink {
			get { return null; }
		}
	}
	#region RendererBase
	/// <summary>
	/// Subclasses build the node graph and call AssignLevels; this class turns the columns into a
	/// bitmap and an image map. The bitmap is built once and cached, so the graph must be complete
	/// before Image is first read.
	/// </summary>
	public abstract class RendererBase {
		/// <summary>
		/// One list per column in level order, where index 0 holds level 1; filled by AssignLevel
		/// and read by sizing, layout, drawing and the map.
		/// </summary>
		List<List<RenderNode>> levelNodes = new List<List<RenderNode>>();
		Font nameFont = new Font(SystemFonts.DefaultFont, FontStyle.Bold);
		Font labelFont = new Font(SystemFonts.DefaultFont.FontFamily, 8, FontStyle.Italic);
		Color shapeColor = Color.Blue;
		Color lineColor = Color.Red;
		/// <summary>
		/// Number of vertices used to approximate each node's ellipse in the HTML map.
		/// </summary>
		const int points = 12;
		/// <summary>
		/// Space above and below each node within a column, and, for the next constant, left and
		/// right of each column.
		/// </summary>
		const int nodeVerticalPadding = 20;
		const int nodeHorizontalPadding = 50;
		static double[] sins;
		static double[] coss;
		int maxLevelNodes = 0;
		bool useArrows = true;
		private Bitmap bitmap;

		/// <summary>
		/// Precomputes sine and cosine for 12 angles 30 degrees apart (0, 30, ..., 330), the
		/// polygon vertices used by CreateHtmlMap.
		/// </summary>
		static RendererBase() {
			int angle = 0;
			int deltaAngle = 360 / points;
			sins = new double[points];
			coss = new double[points];
			for (int i = 0; i < points; i++) {
				double radians = Math.PI * angle / 180.0;
				sins[i] = Math.Sin(radians);
				coss[i] = Math.Cos(radians);
				angle += deltaAngle;
			}
		}

		protected abstract bool IsSameNodeType(RenderNode previous, RenderNode next);
		protected abstract bool IsEndNodeType(RenderNode node);

		/// <summary>
		/// Places the given start nodes in column 1; nodes reachable from them fill later columns
		/// breadth-first.
		/// </summary>
		protected void AssignLevels(RenderNode[] nodes) {
			List<RenderNode> startNodes = new List<RenderNode>();
			startNodes.AddRange(nodes);
			AssignLevel(startNodes, 1);
		}

		/// <summary>
		/// Each call appends one column, marks its nodes with level, and collects their not yet
		/// placed children for the next column. It recurses until a column yields no new nodes.
		/// Children that already have a level are skipped, so edges back to earlier columns do not
		/// cause loops.
		/// </summary>
		protected void AssignLevel(List<RenderNode> nodes, int level) {
			if (maxLevelNodes < nodes.Count) maxLevelNodes = nodes.Count;
			levelNodes.Add(nodes);
			foreach (RenderNode n in nodes) n.Level = level;

			List<RenderNode> nextLevelNodes = new List<RenderNode>();

			foreach (RenderNode n in nodes) {
				n.Level = level;
				if (n.HasChildren) {
					RenderNode previous = null;
					foreach (RenderNode c in n.Children) {
						// Contains keeps a node reached from two parents in the same column from
						// being listed twice.
						if (c.Level == 0 && !nextLevelNodes.Contains(c)) {
							// Each child is compared with the previous child of the same parent.
							// The first child, or one of the same type as the previous, goes into
							// the next column. Otherwise it goes in only when the previous child
							// was an end node; if not, it keeps Level 0 and is placed only if
							// reached again from a later column.
							if (previous == null || IsSameNodeType(previous, c)) {
								nextLevelNodes.Add(c);
							} else {
								// When a child of another type follows an end child, end nodes are
								// removed from the collected list so they keep Level 0 and can
								// land in a deeper column. Example: children [End X, Normal Y]
								// first add X; Y then removes X and is added.
								if (IsEndNodeType(previous)) {
									// move the end node out of here
									for (int k = 0; k < nextLevelNodes.Count; k++) {
										if (IsEndNodeType(nextLevelNodes[k])) {
											nextLevelNodes.RemoveAt(k);
										}
									}
									nextLevelNodes.Add(c);
								}
							}
						}
						// previous advances on every child, including ones skipped because they
						// already have a level.
						previous = c;
					}
				}
			}
			if (nextLevelNodes.Count > 0) AssignLevel(nextLevelNodes, level + 1);
		}

		/// <summary>
		/// Hook called once per column just before positioning; reordering the list changes the
		/// top-to-bottom order. The default keeps discovery order.
		/// </summary>
		protected virtual void OnLayoutSort(List<RenderNode> nodes) {
		}

		/// <summary>
		/// Wraps the name at the widest single word plus 10 pixels, so multi-word names stack
		/// instead of stretching. Example: words measuring 60 and 62 give width 70, set on the
		/// first word since 62 is under 70, and the whole name is measured centered within 70. Each
		/// label then widens the node if it is wider and adds its height.
		/// </summary>
		private void CalculateNodeSize(RenderNode node, Graphics g) {
			// split name on spaces
			int width = 0;
			string[] parts = node.Name.Split(' ');
			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Center;
			foreach (string p in parts) {
				SizeF textSize = g.MeasureString(p.TrimEnd(), nameFont);
				if (width < textSize.Width) width = (int)textSize.Width + 10;
			}
			node.Size = g.MeasureString(node.Name, nameFont, width, format);

			if (node.HasLabels) {
				foreach (string label in node.Labels) {
					SizeF labelSize = g.MeasureString(label, labelFont);
					if (node.Size.Width < labelSize.Width) node.Size.Width = (int)labelSize.Width;
					node.Size.Height += labelSize.Height;
				}
			}

		}

		/// <summary>
		/// Measures every node through a scratch 500x100 bitmap's Graphics and returns the canvas
		/// size. Width is the sum of each column's widest node plus 100 per column, and height is
		/// the tallest column, where a column adds 40 per node. Example: columns 80 and 120 wide
		/// give 400. It also stores each node's Size, which CreateLayout needs.
		/// </summary>
		private SizeF CalculateSize() {
			SizeF maxSize = new SizeF(0, 0);
			Bitmap i = new Bitmap(500, 100);
			Graphics g = Graphics.FromImage(i);
			for (int levelIndex = 0; levelIndex < levelNodes.Count; levelIndex++) {
				List<RenderNode> nodes = levelNodes[levelIndex];
				SizeF levelSize = new SizeF(0, 0);
				foreach (RenderNode n in nodes) {
					CalculateNodeSize(n, g);
					if (levelSize.Width < n.Size.Width) levelSize.Width = n.Size.Width;
					levelSize.Height += n.Size.Height + nodeVerticalPadding * 2;
				}

				maxSize.Width += levelSize.Width + (nodeHorizontalPadding * 2);
				if (maxSize.Height < levelSize.Height) maxSize.Height = levelSize.Height;
			}
			return maxSize;
		}

		/// <summary>
		/// Needs node sizes from CalculateSize. Columns run left to right from x=50, each as wide
		/// as its widest node, and nodes are spread evenly over the full height: with height 300
		/// and 2 nodes, centers fall at y=100 and y=200.
		/// </summary>
		private void CreateLayout(int height) {
			int currentWidth = nodeHorizontalPadding;

			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Center;
			for (int levelIndex = 0; levelIndex < levelNodes.Count; levelIndex++) {
				List<RenderNode> nodes = levelNodes[levelIndex];

				OnLayoutSort(nodes);

				int levelWidth = 0;
				foreach (RenderNode n in nodes) {
					if (levelWidth < n.Size.Width) {
						levelWidth = (int)n.Size.Width;
					}
				}

				int oneHeight = height / (nodes.Count + 1);
				int currentHeight = oneHeight;
				foreach (RenderNode n in nodes) {
					// Centers a narrower node horizontally within its column.
					int xPos = currentWidth + ((levelWidth - (int)n.Size.Width) / 2);
					int yPos = currentHeight - ((int)n.Size.Height / 2);
					PointF p = new PointF(xPos, yPos);
					RectangleF rec = new RectangleF(p, n.Size);
					// Grows the rectangle by 10 pixels on each side as the ellipse margin; drawing
					// offsets the text by the same 10.
					rec.Inflate(10, 10);
					n.LayoutRectangle = rec;
					currentHeight += oneHeight;
				}
				currentWidth += levelWidth + (2 * nodeHorizontalPadding);
			}
		}

		/// <summary>
		/// Sizing runs before layout and layout before painting, because each step reads what the
		/// one before stored; nodes are painted first and all edges are drawn over them.
		/// </summary>
		private void CreateBitmap() {
			SizeF maxSize = CalculateSize();
			bitmap = new Bitmap((int)maxSize.Width, (int)maxSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

			CreateLayout((int)maxSize.Height);
			Graphics g = Graphics.FromImage(bitmap);
			Pen shapePen = new Pen(shapeColor, 2);
			SolidBrush blackBrush = new SolidBrush(Color.Black);
			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Center;
			foreach (List<RenderNode> nodes in levelNodes) {
				foreach (RenderNode n in nodes) {
					float center = n.LayoutRectangle.X + (float)n.LayoutRectangle.Width / 2;
					// Skips the 10-pixel margin added by Inflate so the name starts at the node's
					// measured area.
					float top = n.LayoutRectangle.Y + 10;
					SizeF textSize = g.MeasureString(n.Name, nameFont, (int)n.LayoutRectangle.Width, format);
					g.DrawString(n.Name, nameFont, blackBrush, new RectangleF(n.LayoutRectangle.X, top, n.Size.Width + 10, textSize.Height), format);
					if (n.HasLabels) {
						top += textSize.Height;
						foreach (string label in n.Labels) {
							// Labels are centered on the ellipse's center x and stacked below the
							// name.
							g.DrawString(label, labelFont, blackBrush, center, top, format);
							textSize = g.MeasureString(label, labelFont);
							top += textSize.Height;
						}
					}
					g.DrawEllipse(shapePen, n.LayoutRectangle);
				}
			}

			Pen linePen = new Pen(lineColor, 1);
			AdjustableArrowCap arrow;
			if (useArrows) {
				arrow = new AdjustableArrowCap(5, 5);
				linePen.CustomEndCap = arrow;
			}

			foreach (List<RenderNode> nodes in levelNodes) {
				foreach (RenderNode n in nodes) {
					if (n.HasChildren) {
						foreach (RenderNode c in n.Children) {
							PointF from;
							PointF to;
							// Edges to an earlier column run from the parent's left side to the
							// child's right side, and edges to a later column from right side to
							// left side, both at mid-height.
							if (c.Level < n.Level) {
								from = new PointF(n.LayoutRectangle.Left, n.LayoutRectangle.Y + n.LayoutRectangle.Height / 2);
								to = new PointF(c.LayoutRectangle.Right, c.LayoutRectangle.Y + c.LayoutRectangle.Height / 2);
							} else if (c.Level > n.Level) {
								from = new PointF(n.LayoutRectangle.Right, n.LayoutRectangle.Y + n.LayoutRectangle.Height / 2);
								to = new PointF(c.LayoutRectangle.X, c.LayoutRectangle.Y + c.LayoutRectangle.Height / 2);
							} else {
								// Same-column edges are vertical. With StageRenderer's ascending
								// input sort, a child with fewer inputs sits higher, so the line
								// runs from the parent's top to the child's bottom; otherwise it
								// runs from the parent's bottom to the child's top.
								if (c.inputs < n.inputs) {
									from = new PointF(n.LayoutRectangle.Left + n.LayoutRectangle.Width / 2, n.LayoutRectangle.Y);
									to = new PointF(c.LayoutRectangle.Left + c.LayoutRectangle.Width / 2, c.LayoutRectangle.Bottom);
								} else {
									from = new PointF(n.LayoutRectangle.Left + n.LayoutRectangle.Width / 2, n.LayoutRectangle.Bottom);
									to = new PointF(c.LayoutRectangle.Left + c.LayoutRectangle.Width / 2, c.LayoutRectangle.Top);
								}
							}
							g.DrawLine(linePen, from, to);
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the bitmap on first read and returns the same instance afterwards; graph changes
		/// made after that are not redrawn.
		/// </summary>
		public Image Image {
			get {
				if (bitmap == null) CreateBitmap();
				return bitmap;
			}
		}

		/// <summary>
		/// Unlisted image types fall back to BMP. The cached bitmap is drawn onto a white-filled
		/// copy, so pixels left undrawn in the ARGB image come out white in the saved file.
		/// </summary>
		public void SaveAs(string fileName, ImageType imageType) {
			Image image = Image;
			System.Drawing.Imaging.ImageFormat format;
			switch (imageType) {
				case ImageType.JPEG:
					format = System.Drawing.Imaging.ImageFormat.Jpeg;
					break;
				case ImageType.GIF:
					format = System.Drawing.Imaging.ImageFormat.Gif;
					break;
				case ImageType.PNG:
					format = System.Drawing.Imaging.ImageFormat.Png;
					break;
				default:
					format = System.Drawing.Imaging.ImageFormat.Bmp;
					break;
			}
			Bitmap i = new Bitmap(image.Width, image.Height);
			i.MakeTransparent();
			Graphics g = Graphics.FromImage(i);
			g.FillRectangle(new SolidBrush(Color.White), 0, 0, image.Width, image.Height);
			g.DrawImage(image, 0, 0);
			i.Save(fileName, format);
		}

		/// <summary>
		/// Emits an HTML MAP with one polygon AREA per node, with vertices on the ellipse inside
		/// its LayoutRectangle. It must follow layout, which reading Image performs; otherwise
		/// every polygon collapses to the origin.
		/// </summary>
		public string CreateHtmlMap(string name) {
			StringBuilder b = new StringBuilder();
			b.Append("<MAP NAME=\"");
			b.Append(name);
			b.AppendLine("\">");

			foreach (List<RenderNode> nodes in levelNodes) {
				foreach (RenderNode n in nodes) {
					b.Append("  <AREA SHAPE=\"poly\" HREF=\"");
					b.Append(n.HyperLink);
					b.Append("\" COORDS=\"");
					int semiWidth = (int)(n.LayoutRectangle.Width / 2);
					int semiHeight = (int)(n.LayoutRectangle.Height / 2);

					// Example: a rectangle at left 100, top 50, sized 80 by 40 gives center (140,
					// 70); vertex 0 is (180, 70) and vertex 3, at 90 degrees, is (140, 90), below
					// the center because y grows downward.
					int X0 = (int)(n.LayoutRectangle.Left + semiWidth);
					int Y0 = (int)(n.LayoutRectangle.Top + semiHeight);
					for (int i = 0; i < points; i++) {
						if (i > 0) b.Append(',');
						b.Append(X0 + (int)(coss[i] * semiWidth));
						b.Append(',');
						b.Append(Y0 + (int)(sins[i] * semiHeight));
					}
					b.AppendLine("\"/>");
				}
			}

			b.AppendLine("</MAP>");
			return b.ToString();
		}
	}
	#endregion RendererBase
	/// <summary>
	/// Orders nodes by ascending incoming edge count, with null before any node.
	/// </summary>
	public class NodeInputSorter : IComparer<RenderNode> {
		public int Compare(RenderNode x, RenderNode y) {
			if (x == null) {
				if (y == null) {
					return 0;
				} else {
					return -1;
				}
			} else {
				if (y == null) {
					return 1;
				} else {
					return x.inputs.CompareTo(y.inputs);
				}
			}
		}
	}
	#region Stage object
	/// <summary>
	/// Node for one service desk stage, built from one row of the stage query; its labels list the
	/// entry, escalation, goal and exit procedures.
	/// </summary>
	public class Stage : RenderNode {
		public readonly decimal ID;
		public readonly StageType StageType;

		/// <summary>
		/// Reads the reader's current row, so column names must match the stage query in
		/// CreateGraph; Enum.Parse throws if the type text is not a StageType name.
		/// </summary>
		public Stage(SqlDataReader reader) {
			ID = (decimal)reader["ID"];
			SetName((string)reader["org_serv_desk_stage_ref"]);
			this.StageType = (StageType)Enum.Parse(typeof(StageType), (string)reader["org_serv_deskstage_type"]);
			string procName;
			procName = GetStringOrNull(reader, "initProc");
			if (procName != null) AddLabel("Entry: " + procName);

			procName = GetStringOrNull(reader, "escProc");
			int escTimeOrdinal = reader.GetOrdinal("org_serv_desk_stage_esc_time");
			// Escalation labels appear only when both a procedure and a time are present; the time
			// and the TimeInterval value's name form a second label.
			if (procName != null && !reader.IsDBNull(escTimeOrdinal)) {
				AddLabel("Escalation: " + procName);
				int time = (int)reader[escTimeOrdinal];
				TimeInterval unit = (TimeInterval)reader["org_serv_desk_stage_esc_time_unit"];
				AddLabel(string.Format("{0} {1}", time, unit));
			}

			procName = GetStringOrNull(reader, "goalProc");
			int goalTimeOrdinal = reader.GetOrdinal("org_serv_desk_stage_goal_time");
			if (procName != null && !reader.IsDBNull(goalTimeOrdinal)) {
				AddLabel("Goal: " + procName);
				int time = (int)reader[goalTimeOrdinal];
				TimeInterval unit = (TimeInterval)reader["org_serv_desk_stage_goal_time_unit"];
				AddLabel(string.Format("{0} {1}", time, unit));
			}

			procName = GetStringOrNull(reader, "exitProc");
			if (procName != null) AddLabel("Exit: " + procName);
		}

		/// <summary>
		/// Turns DBNull into null; the LEFT OUTER JOINs in the stage query yield DBNull when a
		/// stage has no linked procedure.
		/// </summary>
		private string GetStringOrNull(SqlDataReader reader, string column) {
			int index = reader.GetOrdinal(column);
			if (!reader.IsDBNull(index)) return (string)reader[index];
			return null;
		}

		/// <summary>
		/// The stage name serves as the image map link target.
		/// </summary>
		public override string HyperLink {
			get { return Name; }
		}
	}
	#endregion Stage object
	/// <summary>
	/// Fills the base renderer's graph from the stage and transition views for one desk.
	/// </summary>
	public class StageRenderer : RendererBase {

		/// <summary>
		/// Lists every REF from the desk definitions view, using a connection it opens and closes
		/// itself.
		/// </summary>
		public static string[] GetServiceDesks() {
			DataManager dm = new DataManager(CommonStrings.ApplicationName, false);
			List<string> desks = new List<string>();
			using (SqlDataReader reader = dm.ExecuteDataReader("SELECT REF FROM kasadmin.vbo_OrgServDeskDefns_List", CommandType.Text)) {
				while (reader.Read()) {
					desks.Add(reader["REF"].ToString());
				}
				reader.Close();
			}
			dm.CloseConnection();
			return desks.ToArray();
		}

		/// <summary>
		/// Loads stages, then transitions, then assigns levels from the Begin stages; returns false
		/// without assigning levels when no Begin stage exists.
		/// </summary>
		public bool CreateGraph(string serviceDesk, decimal partitionID) {
			DataManager dm = new DataManager(CommonStrings.ApplicationName, false);
			// A null desk is sent as an empty string, and the parameter size is the string's
			// length.
			string desk = serviceDesk ?? string.Empty;

			List<Stage> startStages = new List<Stage>();
			Dictionary<string, Stage> stages = new Dictionary<string, Stage>();
			dm.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, partitionID);
			dm.AddParameter("@ServiceDesk", SqlDbType.NVarChar, ParameterDirection.Input, desk.Length, desk);

			using (SqlDataReader reader = dm.ExecuteDataReader(
				  @"SELECT osdd.*, tpni.REF as initProc, tpne.REF as escProc, tpng.REF as goalProc, tpnx.REF as exitProc
FROM kasadmin.vbo_OrgServDeskDefns_StdStage as osdd LEFT OUTER JOIN dbo.TreePresNode AS tpni ON org_serv_Desk_stage_proc=tpni.id
LEFT OUTER JOIN dbo.TreePresNode AS tpne ON org_Serv_desk_stage_esc_proc=tpne.id
LEFT OUTER JOIN dbo.TreePresNode AS tpng ON org_serv_desk_stage_goal_proc=tpng.id
LEFT OUTER JOIN dbo.TreePresNode AS tpnx ON org_serv_desk_exit_stage=tpnx.id
WHERE base_ref=@ServiceDesk AND osdd.partitionID=@PartitionID", CommandType.Text)) {
				while (reader.Read()) {
					Stage stage = new Stage(reader);
					if (stage.StageType == StageType.Begin) startStages.Add(stage);
					// Stage names are dictionary keys, so a repeated name in one desk throws
					// ArgumentException.
					stages.Add(stage.Name, stage);
				}
				reader.Close();
			}

			// The second query needs the same two parameters, so they are added again after
			// ClearParameterCache.
			dm.ClearParameterCache();

			dm.AddParameter("@PartitionID", SqlDbType.Decimal, ParameterDirection.Input, 26, partitionID);
			dm.AddParameter("@ServiceDesk", SqlDbType.NVarChar, ParameterDirection.Input, desk.Length, desk);

			// Transitions of type End are excluded in the query, so they add no edges.
			using (SqlDataReader reader = dm.ExecuteDataReader("SELECT * FROM kasadmin.vbo_OrgServDeskDefns_StdStageTran WHERE base_ref=@ServiceDesk and partitionID=@PartitionID and org_serv_desk_stagetran_trantype <> 'End'", CommandType.Text)) {
				while (reader.Read()) {
					string from = (string)reader["org_serv_desk_stagetran_from"];
					string to = (string)reader["org_serv_desk_Stagetran_to"];
					// Both ends must name a stage loaded above; otherwise the indexer throws
					// KeyNotFoundException.
					Stage fromStage = stages[from];
					Stage toStage = stages[to];
					fromStage.AddChild(toStage);
				}
				reader.Close();
			}
			dm.CloseConnection();
			if (startStages.Count == 0) return false;

			AssignLevels(startStages.ToArray());
			return true;
		}

		/// <summary>
		/// Both overrides cast to Stage, so only Stage nodes may be in this graph.
		/// </summary>
		protected override bool IsSameNodeType(RenderNode previous, RenderNode next) {
			return ((Stage)previous).StageType == ((Stage)next).StageType;
		}

		protected override bool IsEndNodeType(RenderNode node) {
			return ((Stage)node).StageType == StageType.End;
		}

		/// <summary>
		/// Ascending inputs puts stages with fewer incoming transitions higher in each column.
		/// </summary>
		protected override void OnLayoutSort(List<RenderNode> nodes) {
			nodes.Sort(new NodeInputSorter());
		}
	}
}
