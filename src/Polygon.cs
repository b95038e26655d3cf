/*
 * Builds and draws one textured face of a 3D block or sprite with DxLib. The face is a quad, or a
 * single triangle for the sloped front of a slope. The constructor picks the vertex count, UV
 * range, normal and shade from the surface and slope kinds. Assigning pos then runs
 * RefreshVertexPosition, which calls RefreshSize to rebuild the local corners when size changed,
 * applies the graph anchor and rotation, and recomputes the unrotated detect corners. Detect and
 * DetectSimple compare those corners between two polygons, NextGraph and SetIdAction step the
 * animation, FlipGraph mirrors UVs, and Draw submits the vertices with the current frame's image.
 */
using System;
using DxLibDLL;

namespace mirilio
{
	class Polygon
    {
		/// <summary>
		/// Index lists for DrawPolygonIndexed3D: the first splits a quad into triangles 0-1-2 and
		/// 1-2-3, which share the 1-2 edge, and the second draws the lone triangle of a
		/// three-vertex face.
		/// </summary>
		private static readonly UInt16[][] index_pattern_array = new UInt16[][]{ new UInt16[]{ 0, 1, 2, 1, 2, 3 }, new UInt16[]{ 0, 1, 2} };
		private static readonly int[,] id_draw_vertex_array = new int[,]{ { 0, 1 }, { 0, 2 }, { 1, 3 }, { 2, 3 } };

		public static DX.VECTOR camera_center_pos;
		public static float camera_radius;

		private ushort[] index_array;

		public Definition.IdSurface id_surface;
		public Definition.IdSlope id_slope;
		private bool is_front_top;
		private float slope_height;

		public int id_action;
		public int id_action_init;

		public int id_graph;
		public int id_graph_frame;

		private readonly bool is_uv_loop;

		public GraphInfo graph_info;

		private readonly DX.VECTOR[] vertex_pos_array;
		protected DX.VERTEX3D[] vertex_array;

		private readonly float[,] uv_array;
		public float u_start;
		public float v_start;
		public float u_end;
		public float v_end;

		/// <summary>
		/// Setting wraps the angle with %, which keeps the sign, so 7 becomes about 0.717 and -7
		/// about -0.717. Vertices move only on the next RefreshVertexPosition, for example when pos
		/// is set.
		/// </summary>
		public float rotate{
			get{
				return _rotate;
			}
			set{
				_rotate = value;
				_rotate %= (2 * (float)Math.PI);
			}
		}
		protected float _rotate;

		public float auto_exist_frame;
		public float auto_exist_frame_max;
		public DX.VECTOR auto_speed;
		public float auto_rotate;

		/// <summary>
		/// Reads the alpha of vertex 0 only. Setting writes the same truncated byte to every
		/// vertex, so 0.5 gives 127 and reads back as about 0.498.
		/// </summary>
		public float alpha_rate{
			get{
				return (float)vertex_array[0].dif.a / 255;
			}
			set{
				byte alpha = (byte)(value * 255);
				for (int i = 0; i < vertex_array.Length; i++){
					vertex_array[i].dif.a = alpha;
				}
			}
		}

		/// <summary>
		/// True when CheckCameraViewClip_Box returns 0 for the box spanning detect corners 0 and 3,
		/// that is, when the box is not clipped from view.
		/// </summary>
		public bool is_camera_in{
			get{
				int ret = DX.CheckCameraViewClip_Box(pos_detect_array[0], pos_detect_array[3]);
				if (ret == 0){
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Runs the same test on an enlarged box: it grows left and down by half the size, right by
		/// half the width and up by the full height, so it reports in view sooner than
		/// is_camera_in.
		/// </summary>
		public bool is_camera_in_over{
			get{
				int ret = DX.CheckCameraViewClip_Box(DX.VAdd(pos_detect_array[0], DX.VGet(-size_half.x, -size_half.y, 0)), DX.VAdd(pos_detect_array[3], DX.VGet(size_half.x, size.y, 0)));
				if (ret == 0){
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// True only on a return of 1; any other return value counts as not out.
		/// </summary>
		public bool is_camera_out{
			get{
				if (DX.CheckCameraViewClip_Box(pos_detect_array[0], pos_detect_array[3]) == 1){
					return true;
				}
				return false;
			}
		}

		private bool _is_fixed_direction;

		/// <summary>
		/// Turning this on snapshots the current facing into _is_right_fixed. Later is_right writes
		/// are stored, but they are not seen until it is turned off.
		/// </summary>
		public bool is_fixed_direction{
			get{
				return _is_fixed_direction;
			}
			set{
				_is_fixed_direction = value;
				if (value){
					_is_right_fixed = _is_right;
				}
			}
		}

		/// <summary>
		/// Mirroring is needed when the image's own facing in graph_info differs from the wanted
		/// facing, and never while the direction is fixed.
		/// </summary>
		protected bool is_flip{
			get{
				if (is_fixed_direction){
					return false;
				}
				else{
					return graph_info.is_right != is_right;
				}
			}
		}

		private bool _is_right;
		private bool _is_right_fixed;

		public bool is_right{
			get{
				if (is_fixed_direction){
					return _is_right_fixed;
				}
				else{
					return _is_right;
				}
			}
			set{
				_is_right = value;
			}
		}

		protected DX.VECTOR _pos;
		public DX.VECTOR pos_init;

		public DX.VECTOR pos_center;
		public DX.VECTOR pos_bottom_center;

		public DX.VECTOR size;
		public DX.VECTOR size_pre;
		public DX.VECTOR size_half;
		public DX.VECTOR size_rate;

		public DX.VECTOR[] pos_detect_array = new DX.VECTOR[4];

		/// <summary>
		/// Every assignment rebuilds the vertex and detect positions, so changes to size, rotate or
		/// graph_info take effect when pos is set again.
		/// </summary>
		public DX.VECTOR pos{
			get{
				return _pos;
			}
			set{
				_pos = value;
				RefreshVertexPosition();
			}
		}
		public float x{
			get{
				return _pos.x;
			}
		}
		public float y{
			get{
				return _pos.y;
			}
		}
		public float z{
			get{
				return _pos.z;
			}
		}

		/// <summary>
		/// These accessors read detect corner 0 as lower-left, 1 as the corner to its right and 2
		/// as the corner above it, matching the flat vertex layout.
		/// </summary>
		public float detect_top{
			get{
				return pos_detect_array[2].y;
			}
		}
		public float detect_bottom{
			get{
				return pos_detect_array[0].y;
			}
		}
		public float detect_left{
			get{
				return pos_detect_array[0].x;
			}
		}
		public float detect_right{
			get{
				return pos_detect_array[1].x;
			}
		}

		public float detect_width{
			get{
				return graph_info.size_detect.x;
			}
		}

		public float detect_height{
			get{
				return graph_info.size_detect.y;
			}
		}

		/// <summary>
		/// Radius for the coarse circle check in Detect, scaled by the horizontal size rate only.
		/// </summary>
		public float detect_radius{
			get{
				return graph_info.detect_radius * size_rate.x;
			}
		}

		/// <summary>
		/// Order matters here: RefreshUV needs the arrays and the UV range, and RefreshSize and the
		/// pos setter need graph_info and size.
		/// </summary>
		public Polygon(DX.VECTOR pos, DX.VECTOR size, GraphInfo graph_info, bool is_uv_loop, Definition.IdSurface id_surface, Definition.IdSlope id_slope, bool is_block){
			this.pos_init = pos;

			id_action = graph_info.id_action;
			id_action_init = id_action;

			// A front_top surface becomes a front face with is_front_top set. It is a strip 0.25
			// high along the top edge, sheared by slope_height on slopes, and moved 0.001 toward
			// -z so it draws in front of the face it caps.
			if (id_surface == Definition.IdSurface.front_top){
				this.id_surface = Definition.IdSurface.front;
				// The parameter is overwritten as well, so the switches below treat front_top as
				// front.
				id_surface = Definition.IdSurface.front;
				this.is_front_top = true;

				if (id_slope == Definition.IdSlope.flat){
					// For a flat face this moves the strip to the top edge: with size.y 2 the
					// strip spans y+1.75 to y+2.
					pos.y += size.y - 0.25f;
					size.y = 0.25f;
				}
				else{
					// The strip drops by its own height, so its top edge starts at pos and follows
					// the slope, reaching pos.y+slope_height at the right end for up and
					// pos.y-slope_height for down.
					pos.y -= 0.25f;
					if (id_slope == Definition.IdSlope.up){
						this.slope_height = size.y;
						size.y = 0.25f;
					}
					else{
						this.slope_height = size.y;
						size.y = 0.25f;
					}
				}
				pos.z -= 0.001f;
			}
			else{
				this.id_surface = id_surface;
			}
			this.id_slope = id_slope;

			DX.VECTOR normal = DX.VGet(0, 0, 0);
			DX.COLOR_U8 color;

			color = DX.GetColorU8(255, 255, 255, 255);
			float u_end = graph_info.width;
			float v_end = graph_info.height;
			this.is_uv_loop = is_uv_loop;
			// With looping, UVs run past 1 so the image tiles once per graph size: size.x 4 on a
			// width of 2 gives u_end 2. Without looping, the image stretches over 0..1.
			if (is_uv_loop){
				if (size.x != 0){
					u_end = size.x / u_end;
				}
				else{//左右向き（z方向）がサイズだったらsizc.zを参照するのだ。。
					u_end = size.z / u_end;
				}
			}
			else{
				u_end = 1.0f;
				v_end = 1.0f;
			}

			// v follows height on vertical faces and depth on top and bottom faces.
			if (is_uv_loop){
				switch (id_surface){
				case Definition.IdSurface.front:
				case Definition.IdSurface.left:
				case Definition.IdSurface.right:
					v_end = size.y / v_end;
					break;
				case Definition.IdSurface.top:
				case Definition.IdSurface.bottom:
					v_end = size.z / v_end;
					break;
				}
			}

			this.u_end = u_end;
			this.v_end = v_end;

			int draw_vertex_number;
			// A sloped front that is not a strip is a right triangle with three vertices and one
			// index triangle.
			if (id_slope != Definition.IdSlope.flat && id_surface == Definition.IdSurface.front && !is_front_top){
				draw_vertex_number = 3;
				this.index_array = index_pattern_array[1];
			}
			else{
				draw_vertex_number = 4;
				this.index_array = index_pattern_array[0];
			}
			vertex_array = new DX.VERTEX3D[draw_vertex_number];
			vertex_pos_array = new DX.VECTOR[draw_vertex_number];
			pos_detect_array = new DX.VECTOR[4];
			uv_array = new float[draw_vertex_number, 2];
			RefreshUV();

			// Shading is baked into the vertex colours per side: bottom 130, left 150, right 125,
			// a block's front strip 200, and white for every other face.
			switch (id_surface){
			case Definition.IdSurface.front:
				normal = DX.VGet(0, 0, -1);
				if (is_block && is_front_top){
					color = DX.GetColorU8(200, 200, 200, 255);
				}
				break;
			case Definition.IdSurface.top:
			case Definition.IdSurface.bottom:
				if (id_surface == Definition.IdSurface.top){
					normal = DX.VGet(0, 1, 0);
				}
				else{//bottom
					normal = DX.VGet(0, -1, 0);
					color = DX.GetColorU8(130, 130, 130, 255);
				}
				break;
			case Definition.IdSurface.left:
			case Definition.IdSurface.right:
				if (id_surface == Definition.IdSurface.left){
					normal = DX.VGet(-1, 0, 0);
					color = DX.GetColorU8(150, 150, 150, 255);
				}
				else{//right
					normal = DX.VGet(1, 0, 0);
					color = DX.GetColorU8(125, 125, 125, 255);
				}
				break;
			}

			this.graph_info = graph_info;
			this.id_slope = id_slope;

			this.size = size;
			RefreshSize();

			size_pre = size;
			// uv_array keeps the UVs set here. SetUV and RefreshUV do not update it, and FlipGraph
			// writes these values back.
			for (int i = 0; i < vertex_array.Length; i++){
				vertex_array[i].pos = vertex_pos_array[i];
				vertex_array[i].norm = normal;
				vertex_array[i].dif = color;
				uv_array[i, 0] = vertex_array[i].u;
				uv_array[i, 1] = vertex_array[i].v;
			}

			// Assigning through the property places the vertices in world space and fills the
			// detect corners.
			this.pos = pos;
		}

		/// <summary>
		/// Runs only when size differs from size_pre, which starts as the zero vector. Corner 0 is
		/// never written and stays at the local origin; the other corners are laid out per surface
		/// and slope.
		/// </summary>
		protected void RefreshSize(){
			if (!size.Equals(size_pre)){
				switch (id_surface){
				case Definition.IdSurface.front:
					if (id_slope == Definition.IdSlope.flat){
						vertex_pos_array[1] = DX.VGet(size.x, 0, 0);
						vertex_pos_array[2] = DX.VGet(0, size.y, 0);
						vertex_pos_array[3] = DX.VGet(size.x, size.y, 0);
					}else if(id_slope == Definition.IdSlope.up){
						// Strip: a parallelogram 0.25 thick whose lower edge runs from the origin
						// to (size.x, slope_height).
						if (is_front_top){
							vertex_pos_array[1] = DX.VGet(size.x, slope_height, 0);
							vertex_pos_array[2] = DX.VGet(0, size.y, 0);
							vertex_pos_array[3] = DX.VGet(size.x, size.y + slope_height, 0);
						}
						else{
							// A triangle at the origin, the bottom right and the top right, so its
							// hypotenuse rises from left to right.
							vertex_pos_array[1] = DX.VGet(size.x, 0, 0);
							vertex_pos_array[2] = DX.VGet(size.x, size.y, 0);
						}
					}
					else{//down
						if (is_front_top){
							vertex_pos_array[1] = DX.VGet(size.x, -slope_height, 0);
							vertex_pos_array[2] = DX.VGet(0, size.y, 0);
							vertex_pos_array[3] = DX.VGet(size.x, size.y - slope_height, 0);
						}
						else{
							// A triangle hanging below the origin, whose hypotenuse drops from the
							// origin to the lower right.
							vertex_pos_array[1] = DX.VGet(size.x, -size.y, 0);
							vertex_pos_array[2] = DX.VGet(0, -size.y, 0);
						}
					}
					// size_rate is the scale against the image size: size.x 3 on a graph size.x of
					// 1.5 gives 2.
					size_rate = DX.VGet(size.x / graph_info.size.x, size.y / graph_info.size.y, 0);
					break;
				case Definition.IdSurface.top:
				case Definition.IdSurface.bottom:
					if (id_slope == Definition.IdSlope.flat){
						vertex_pos_array[1] = DX.VGet(size.x, 0, 0);
						vertex_pos_array[2] = DX.VGet(0, 0, size.z);
						vertex_pos_array[3] = DX.VGet(size.x, 0, size.z);
					}else if(id_slope == Definition.IdSlope.up){
						// The far x edge is raised or lowered by size.y so the face follows the
						// slope.
						vertex_pos_array[1] = DX.VGet(size.x, size.y, 0);
						vertex_pos_array[2] = DX.VGet(0, 0, size.z);
						vertex_pos_array[3] = DX.VGet(size.x, size.y, size.z);
					}
					else{//down
						vertex_pos_array[1] = DX.VGet(size.x, -size.y, 0);
						vertex_pos_array[2] = DX.VGet(0, 0, size.z);
						vertex_pos_array[3] = DX.VGet(size.x, -size.y, size.z);
					}
					size_rate = DX.VGet(size.x / graph_info.size.x, 0, size.z / graph_info.size.y);
					break;
				case Definition.IdSurface.left:
				case Definition.IdSurface.right:
					// Side faces lie in the y-z plane, so their width comes from size.z and is
					// compared with the image's x size.
					vertex_pos_array[1] = DX.VGet(0, 0, size.z);
					vertex_pos_array[2] = DX.VGet(0, size.y, 0);
					vertex_pos_array[3] = DX.VGet(0, size.y, size.z);
					size_rate = DX.VGet(0, size.y / graph_info.size.y, size.z / graph_info.size.x);
					break;
				}
				// size_half is the rotation pivot used by RefreshVertexPosition.
				size_half = DX.VScale(size, 0.5f);
				size_pre = size;
			}
		}

		/// <summary>
		/// Rewrites the vertex UVs at once; uv_array is left unchanged.
		/// </summary>
		public void SetUV(float u_start, float v_start, float u_end, float v_end){
			this.u_start = u_start;
			this.v_start = v_start;
			this.u_end = u_end;
			this.v_end = v_end;
			RefreshUV();
		}

		/// <summary>
		/// Only a plain sloped front uses the triangle layouts. Strips and all other faces use the
		/// quad layout, which writes index 3 and so needs four vertices.
		/// </summary>
		public void RefreshUV(){
			Definition.IdSlope id_slope;
			if(id_surface == Definition.IdSurface.front){
				if (is_front_top){
					id_slope = Definition.IdSlope.flat;
				}
				else{
					id_slope = this.id_slope;
				}
			}
			else{
				id_slope = Definition.IdSlope.flat;
			}

			switch (id_slope){
			case Definition.IdSlope.flat:
				vertex_array[0].u = u_start;
				vertex_array[0].v = v_end;
				vertex_array[1].u = u_end;
				vertex_array[1].v = v_end;
				vertex_array[2].u = u_start;
				vertex_array[2].v = v_start;
				vertex_array[3].u = u_end;
				vertex_array[3].v = v_start;
				break;
			case Definition.IdSlope.up:
				vertex_array[0].u = u_start;
				vertex_array[0].v = v_start;
				vertex_array[1].u = u_end;
				vertex_array[1].v = v_end;
				vertex_array[2].u = u_end;
				vertex_array[2].v = v_start;
				break;
			case Definition.IdSlope.down:
				vertex_array[0].u = u_start;
				vertex_array[0].v = v_end;
				vertex_array[1].u = u_end;
				vertex_array[1].v = v_end;
				vertex_array[2].u = u_start;
				vertex_array[2].v = v_start;
				break;
			}
		}

		/// <summary>
		/// RefreshSize runs first so that size_rate and size_half are current for the anchor offset
		/// and the rotation.
		/// </summary>
		protected void RefreshVertexPosition(){
			RefreshSize();

			DX.VECTOR pos = _pos;
			// Subtracts the scaled anchor from graph_info so the image's anchor lands on _pos; a
			// flipped image uses its own anchor.
			if (is_flip){
				pos.x -= graph_info.pos_flip.x * this.size_rate.x;
				pos.y -= graph_info.pos_flip.y * this.size_rate.y;
			}
			else{
				pos.x -= graph_info.pos.x * this.size_rate.x;
				pos.y -= graph_info.pos.y * this.size_rate.y;
			}

			// Each corner is rotated about the z axis around size_half, then placed at the offset
			// position.
			if (this.rotate != 0){
				DX.MATRIX rotate_matrix = DX.MGetRotAxis(DX.VGet(0, 0, -1), this.rotate);

				for (int i = 0; i < vertex_array.Length; i++){
					vertex_array[i].pos = DX.VAdd(pos, DX.VTransform(DX.VSub(this.vertex_pos_array[i], this.size_half), rotate_matrix));
					vertex_array[i].pos = DX.VAdd(vertex_array[i].pos, this.size_half);
				}
			}
			else{
				for (int i = 0; i < vertex_array.Length; i++){
					vertex_array[i].pos = DX.VAdd(pos, this.vertex_pos_array[i]);
				}
			}
			// Detect points follow _pos without the anchor offset or rotation, so collision boxes
			// never rotate. All four corners are kept, also for a three-vertex sloped front.
			for (int i = 0; i < pos_detect_array.Length; i++){
				pos_detect_array[i] = DX.VAdd(_pos, DX.VGet(graph_info.pos_detect_array[i].x * size_rate.x, graph_info.pos_detect_array[i].y * size_rate.y, 0));
			}
			// Both centres use size_rate.x for every axis.
			pos_center = DX.VAdd(this.pos, DX.VScale(graph_info.size_detect_half, size_rate.x));
			pos_bottom_center = DX.VAdd(this.pos, DX.VGet(graph_info.size_detect_half.x * size_rate.x, 0, 0));
		}

		/// <summary>
		/// A circle check on the centres gates the box test. The x ranges must then overlap by more
		/// than 0.05, and the target's bottom, top or centre y must lie inside this polygon's y
		/// range shrunk by 0.05 at each end. For a span of x 0..1, the target's right edge must be
		/// at least 0.05 and its left edge at most 0.95.
		/// </summary>
		public bool Detect(Polygon target){
			float size_center = DX.VSize(DX.VSub(pos_center, target.pos_center));
			float size_detect = detect_radius + target.detect_radius;

			bool d = false;
			if (size_center <= size_detect){
				if (target.detect_right >= detect_left + 0.05f && target.detect_left <= detect_right - 0.05f){
					if (target.detect_bottom <= detect_top - 0.05f && target.detect_bottom >= detect_bottom + 0.05f){
						d = true;
					}
					if (!d){
						if (target.detect_top <= detect_top - 0.05f && target.detect_top >= detect_bottom + 0.05f){
							d = true;
						}
						if (!d){
							if (target.pos_center.y <= detect_top - 0.05f && target.pos_center.y >= detect_bottom + 0.05f){
								d = true;
							}
						}
					}
				}
			}

			return d;
		}

		/// <summary>
		/// The circle gate is 1.5 times looser, followed by a box overlap: the centre distance per
		/// axis is compared with the sum of the half extents, so half widths 1 and 0.5 hit when
		/// |dx| ≤ 1.5. The target's centre is its pos_center.
		/// </summary>
		public bool DetectSimple(Polygon target){
			float size_center = DX.VSize(DX.VSub(pos_center, target.pos_center));
			float size_detect =  (detect_radius + target.detect_radius) * 1.5f;

			if (size_center <= size_detect){
				float this_width = (this.pos_detect_array[1].x - this.pos_detect_array[0].x) / 2;
				float this_height = (this.pos_detect_array[2].y - this.pos_detect_array[0].y) /2;
				DX.VECTOR this_center = DX.VAdd(DX.VScale(DX.VSub(pos_detect_array[3], pos_detect_array[0]), 0.5f), pos_detect_array[0]);

				DX.VECTOR circle1Distance = DX.VSub(target.pos_center, this_center); ;
				circle1Distance.x = Math.Abs(circle1Distance.x);
				circle1Distance.y = Math.Abs(circle1Distance.y);

				bool isDetectTrueX = circle1Distance.x <= this_width + (target.detect_right - target.detect_left) / 2;
				bool isDetectTrueY = circle1Distance.y <= this_height + (target.detect_top - target.detect_bottom) / 2;

				if (isDetectTrueX && isDetectTrueY){
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Does nothing for the current action. Otherwise it swaps in the new graph_info, restarts
		/// the animation and repositions, because the anchor and detect data change.
		/// </summary>
		public void SetIdAction(int id_action, GraphInfo graph_info){
			if (this.id_action != id_action){
				this.id_action = id_action;
				this.graph_info = graph_info;
				this.id_graph = 0;
				this.id_graph_frame = 0;

				RefreshVertexPosition();
			}
		}

		/// <summary>
		/// Each image holds for id_graph_frame_max calls: with a max of 3 and a length of 4, the
		/// cycle returns to image 0 after 12 calls.
		/// </summary>
		public void NextGraph(){
			id_graph_frame++;
			if (id_graph_frame >= graph_info.id_graph_frame_max){
				id_graph_frame = 0;
				id_graph++;
				if (id_graph >= graph_info.length){
					id_graph = 0;
				}
			}
		}

		/// <summary>
		/// Stores the facing first and leaves the UVs untouched while the direction is fixed. A
		/// flip swaps u values from uv_array between the left and right columns (0 with 1, 2 with
		/// 3), which needs four vertices.
		/// </summary>
		public void FlipGraph(bool is_right){
			this.is_right = is_right;

			if (is_fixed_direction){
				return;
			}

			if (is_flip){
				vertex_array[0].u = uv_array[1, 0];
				vertex_array[1].u = uv_array[0, 0];
				vertex_array[2].u = uv_array[3, 0];
				vertex_array[3].u = uv_array[2, 0];
			}
			else{
				vertex_array[0].u = uv_array[0, 0];
				vertex_array[1].u = uv_array[1, 0];
				vertex_array[2].u = uv_array[2, 0];
				vertex_array[3].u = uv_array[3, 0];
			}
		}

		/// <summary>
		/// The triangle count is index_array.Length / 3, two for a quad and one for a triangle. The
		/// image is the current animation frame, and the last argument enables transparency.
		/// </summary>
		public void Draw(){
			DX.DrawPolygonIndexed3D(vertex_array, vertex_array.Length, index_array, index_array.Length / 3, graph_info.graph_array[id_graph], 1);
		}
	}
}
