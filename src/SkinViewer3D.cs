/*
 * Draws a textured blocky player model from a skin image, plus an optional cape, into a WinForms
 * control with its own software rasterizer. SetSkin and SetCape copy image pixels into ARGB int
 * arrays, then rebuild triangle lists through BuildMesh/Box or BuildCapeMesh and AddQuad, storing
 * texture coordinates as fractions of the texture size. The mouse handlers only change yaw, pitch
 * and zoom and invalidate the control. OnPaint then has RenderMesh rotate and project every
 * vertex, and Raster fill each triangle into fresh colour and depth buffers, body first and cape
 * second, before copying the pixels into a bitmap. Nothing is drawn until SetSkin has run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CaldeVan
{
    // 3D-просмотрщик скина: модель игрока крутится в окне перетаскиванием.
    // Без библиотек и OpenGL — своя маленькая софтверная растеризация с z-буфером.
    sealed class SkinViewer3D : Control
    {
        /// <summary>
        /// U and V are fractions of the texture width and height (0..1), which Raster multiplies
        /// back by the texture size; S is shared by all four corners of a face.
        /// </summary>
        struct Vert { public float X, Y, Z, U, V, S; } // вершина + яркость грани (фейковое освещение)

        /// <summary>
        /// Flat triangle list: every three consecutive entries form one triangle, as RenderMesh
        /// reads them with mesh.Count / 3.
        /// </summary>
        readonly List<Vert> _mesh = new List<Vert>();
        readonly List<Vert> _capeMesh = new List<Vert>();
        /// <summary>
        /// Skin pixels as 32-bit ARGB ints, row-major with index y * _texW + x; null until SetSkin
        /// runs, which OnPaint checks before drawing.
        /// </summary>
        int[] _tex; int _texW, _texH;
        /// <summary>
        /// _capeTex stays null when there is no cape, and OnPaint then skips the cape pass.
        /// </summary>
        int[] _capeTex; int _capeW, _capeH;
        float _yaw = (float)(Math.PI * 1.25); // старт лицом в зал
        float _pitch = (float)(-Math.PI / 6); // чуть сверху
        float _zoom = 1f;
        /// <summary>
        /// Drag state lives between OnMouseDown and OnMouseUp; _last is the previous mouse position
        /// used for the per-move deltas.
        /// </summary>
        bool _drag;
        Point _last;

        public SkinViewer3D()
        {
            // Selectable plus TabStop let Focus() succeed, which the mouse handlers rely on for
            // wheel events; double buffering avoids flicker on the repaint after each drag step.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable
                   | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            TabStop = true;
            BackColor = Color.FromArgb(23, 23, 27);
        }

        void AddQuad(List<Vert> dst, float[] p, float a0, float b0, float a1, float b1, float shade,
                     float invU, float invV, bool reverse)
        {
            // Corner i of p gets uv[i]: corners 0 and 3 take u = a1, corners 1 and 2 take u = a0,
            // and corners 0 and 1 take v = b0; with a 64-wide texture, u = 16 becomes 0.25.
            float[][] uv = { new[] { a1 * invU, b0 * invV }, new[] { a0 * invU, b0 * invV },
                             new[] { a0 * invU, b1 * invV }, new[] { a1 * invU, b1 * invV } };
            // reverse emits the same two triangles with opposite vertex order; Raster divides by
            // the signed determinant, so either order yields the same weights.
            int[] order = reverse ? new[] { 3, 2, 1, 3, 1, 0 } : new[] { 0, 1, 2, 0, 2, 3 };
            foreach (int i in order) // два треугольника на грань
                dst.Add(new Vert { X = p[i * 3], Y = p[i * 3 + 1], Z = p[i * 3 + 2], U = uv[i][0], V = uv[i][1], S = shade });
        }

        public void SetSkin(Image img, bool slim)
        {
            // Copying into a new Bitmap locked as Format32bppArgb converts any source format; at 4
            // bytes per pixel the rows are packed, so one Marshal.Copy fills the whole array.
            using (Bitmap b = new Bitmap(img))
            {
                _texW = b.Width; _texH = b.Height;
                _tex = new int[_texW * _texH];
                BitmapData d = b.LockBits(new Rectangle(0, 0, _texW, _texH), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                Marshal.Copy(d.Scan0, _tex, 0, _tex.Length);
                b.UnlockBits(d);
            }
            // Texture size must be set before BuildMesh, since Box bakes 1/_texW and 1/_texH into
            // every vertex; a height under 64, such as 64×32, selects the old single-layer layout.
            BuildMesh(slim, _texH < 64);
            Invalidate();
        }

        public void SetCape(Image img)
        {
            // Old cape geometry is dropped first, so passing null removes the cape.
            _capeMesh.Clear(); _capeTex = null;
            if (img != null)
            {
                using (Bitmap b = new Bitmap(img))
                {
                    _capeW = b.Width; _capeH = b.Height;
                    _capeTex = new int[_capeW * _capeH];
                    BitmapData d = b.LockBits(new Rectangle(0, 0, _capeW, _capeH), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                    Marshal.Copy(d.Scan0, _capeTex, 0, _capeTex.Length);
                    b.UnlockBits(d);
                }
                BuildCapeMesh();
            }
            Invalidate();
        }

        // Плащ: тонкая панель за спиной, чуть наклонена наружу
        void BuildCapeMesh()
        {
            // px is texels per cape unit: 1 for a 64-wide image, otherwise _capeW / 46, so a
            // 92-wide image gives 2; the face region starts one unit in from the image corner and
            // is 10 by 16 units.
            float px = Math.Abs(_capeW - 64) < 1 ? 1f : _capeW / 46f;
            float u0 = px, v0 = px;
            float cW = 10 * px, cD = 16 * px;
            float invU = 1f / _capeW, invV = 1f / _capeH;
            // Before tilting, the panel spans x -5..5, y 0..16 and z 2..3, so it starts at the
            // torso's z = 2 face and is one unit thick.
            float x0 = -5f, x1 = 5f;
            // наклон назад на 6 градусов
            double ang = 6 * Math.PI / 180;
            float c = (float)Math.Cos(ang), s = (float)Math.Sin(ang);
            // rot turns a (y, z) point about y = 0, z = 2, so the top edge stays on the torso and
            // lower points move outward: at y = 16, z grows by 16 × sin 6° ≈ 1.67.
            Func<float, float, float[]> rot = (y, z) => { float zz = z - 2; return new[] { y * c - zz * s, 2f + y * s + zz * c }; };
            float[] TL = rot(0, 2), BL = rot(0, 3);
            float[] TR = rot(16, 2), BR = rot(16, 3);
            // Both broad faces, at z 3 and z 2, sample the same 10×16 region; the top, bottom and
            // side strips sample one-unit slices along its edges, with shades 1.0, 0.5 and 0.6.
            AddQuad(_capeMesh, new[] { x1, BL[0], BL[1], x0, BL[0], BL[1], x0, BR[0], BR[1], x1, BR[0], BR[1] }, u0, v0, u0 + cW, v0 + cD, 0.80f, invU, invV, false);
            AddQuad(_capeMesh, new[] { x0, TL[0], TL[1], x1, TL[0], TL[1], x1, TR[0], TR[1], x0, TR[0], TR[1] }, u0, v0, u0 + cW, v0 + cD, 0.80f, invU, invV, false);
            AddQuad(_capeMesh, new[] { x1, BL[0], BL[1], x0, BL[0], BL[1], x0, TL[0], TL[1], x1, TL[0], TL[1] }, u0, v0, u0 + cW, v0 + px, 1.00f, invU, invV, false);
            AddQuad(_capeMesh, new[] { x1, TR[0], TR[1], x0, TR[0], TR[1], x0, BR[0], BR[1], x1, BR[0], BR[1] }, u0, v0 + cD - px, u0 + cW, v0 + cD, 0.50f, invU, invV, false);
            AddQuad(_capeMesh, new[] { x0, BL[0], BL[1], x0, TL[0], TL[1], x0, TR[0], TR[1], x0, BR[0], BR[1] }, u0, v0, u0 + px, v0 + cD, 0.60f, invU, invV, false);
            AddQuad(_capeMesh, new[] { x1, BL[0], BL[1], x1, TL[0], TL[1], x1, TR[0], TR[1], x1, BR[0], BR[1] }, u0 + cW - px, v0, u0 + cW, v0 + cD, 0.60f, invU, invV, false);
        }

        // Коробка со стандартной развёрткой скина от точки (u,v); uvW/uvH/uvD > 0 — размер развёртки
        // отдельно от размера в пространстве (для раздутого верхнего слоя)
        void Box(float ox, float oy, float oz, int u, int v, float x0, float y0, float z0, float w, float h, float d,
                 bool mirror, float uvW, float uvH, float uvD)
        {
            // Offsets move the part to its joint position; coordinates are model units with y
            // growing downward, so the head at -8..0 sits above the torso.
            x0 += ox; y0 += oy; z0 += oz;
            float invU = 1f / _texW, invV = 1f / _texH;
            // A face's texel size can differ from its geometry: the head overlay is 9 units wide
            // but samples an 8-texel face, so the texture is stretched over a slightly larger box.
            float tw = uvW > 0 ? uvW : w, th = uvH > 0 ? uvH : h, td = uvD > 0 ? uvD : d;
            float x1 = x0 + w, y1 = y0 + h, z1 = z0 + d;
            // mirror swaps which x edge counts as left and right, flipping every face's texture
            // horizontally, so one limb can reuse another limb's texels.
            float xl = mirror ? x1 : x0, xr = mirror ? x0 : x1;
            // Unwrap from origin (u, v): the second row holds side u0..u1, face at z0 u1..u2,
            // other side u2..u4 and face at z1 u4..u5; top u1..u2 and bottom u2..u3 sit in the
            // first row. For the head (u = 0, size 8) this gives 8..16 and 24..32 for the z0 and
            // z1 faces.
            float u0 = u, u1 = u0 + td, u2 = u1 + tw, u3 = u2 + tw, u4 = u2 + td, u5 = u4 + tw;
            float v0 = v, v1 = v0 + td, v2 = v1 + th;
            // Face order: top at y0 (shade 1.0), bottom at y1 (0.5, its v runs v1..v0 so it is
            // flipped), xl side, z0 face, xr side, z1 face; the fixed shades stand in for
            // lighting.
            AddQuad(_mesh, new[] { xr, y0, z1, xl, y0, z1, xl, y0, z0, xr, y0, z0 }, u1, v0, u2, v1, 1.0f, invU, invV, mirror);
            AddQuad(_mesh, new[] { xr, y1, z0, xl, y1, z0, xl, y1, z1, xr, y1, z1 }, u2, v1, u3, v0, 0.5f, invU, invV, mirror);
            AddQuad(_mesh, new[] { xl, y0, z0, xl, y0, z1, xl, y1, z1, xl, y1, z0 }, u0, v1, u1, v2, 0.6f, invU, invV, mirror);
            AddQuad(_mesh, new[] { xr, y0, z0, xl, y0, z0, xl, y1, z0, xr, y1, z0 }, u1, v1, u2, v2, 0.8f, invU, invV, mirror);
            AddQuad(_mesh, new[] { xr, y0, z1, xr, y0, z0, xr, y1, z0, xr, y1, z1 }, u2, v1, u4, v2, 0.6f, invU, invV, mirror);
            AddQuad(_mesh, new[] { xl, y0, z1, xr, y0, z1, xr, y1, z1, xl, y1, z1 }, u4, v1, u5, v2, 0.8f, invU, invV, mirror);
        }

        // Модель из картинки: голова 8×8×8, туловище 8×12×4, руки шириной 4 (3 в slim), ноги 4×12×4
        void BuildMesh(bool slim, bool old)
        {
            _mesh.Clear();

            // Arms are 3 units wide for slim and 4 otherwise; the slim origin shifts by one unit
            // so both arms' inner edges still meet the torso at x = ±4.
            float arm = slim ? 3 : 4;
            // --- голова, туловище, руки, ноги ---
            Box(0, 0, 0, 0, 0, -4, -8, -4, 8, 8, 8, false, 0, 0, 0);
            // верхний слой головы
            Box(0, 0, 0, 32, 0, -4.5f, -8.5f, -4.5f, 9, 9, 9, false, 8, 8, 8);
            // The torso spans x -4..4, y 0..12, z -2..2; arms hang from y 0 after the oy = 2
            // offset, and legs run from y 12 to 24.
            Box(0, 0, 0, 16, 16, -4, 0, -2, 8, 12, 4, false, 0, 0, 0);
            Box(-5, 2, 0, 40, 16, slim ? -2 : -3, -2, -2, arm, 12, 4, false, 0, 0, 0);
            // в старом скине нет отдельных правых рук и ног — зеркалим левые
            if (old) Box(5, 2, 0, 40, 16, -1, -2, -2, arm, 12, 4, true, 0, 0, 0);
            else Box(5, 2, 0, 32, 48, -1, -2, -2, arm, 12, 4, false, 0, 0, 0);
            // Legs sit 1.9 units either side of centre, spanning x -3.9..0.1 and -0.1..3.9, so the
            // two boxes overlap slightly in the middle.
            Box(-1.9f, 12, 0, 0, 16, -2, 0, -2, 4, 12, 4, false, 0, 0, 0);
            if (old) Box(1.9f, 12, 0, 0, 16, -2, 0, -2, 4, 12, 4, true, 0, 0, 0);
            else Box(1.9f, 12, 0, 16, 48, -2, 0, -2, 4, 12, 4, false, 0, 0, 0);

            // Old skins keep the head overlay drawn above but have no body, arm or leg overlays.
            if (old) return; // в старом формате нет второго слоя

            // второй слой: чуть раздутые копии туловища, рук и ног
            Box(0, 0, 0, 16, 32, -4.25f, -0.25f, -2.25f, 8.5f, 12.5f, 4.5f, false, 8, 12, 4);
            // Overlay boxes grow by 0.25 on each side but keep the base texel sizes, so their
            // faces lie 0.25 units outside the base faces.
            Box(-5, 2, 0, 40, 32, slim ? -2.25f : -3.25f, -2.25f, -2.25f, slim ? 3.5f : 4.5f, 12.5f, 4.5f, false, slim ? 3 : 4, 12, 4);
            Box(5, 2, 0, 48, 48, -1.25f, -2.25f, -2.25f, slim ? 3.5f : 4.5f, 12.5f, 4.5f, false, slim ? 3 : 4, 12, 4);
            Box(-1.9f, 12, 0, 0, 32, -2.25f, -0.25f, -2.25f, 4.5f, 12.5f, 4.5f, false, 4, 12, 4);
            Box(1.9f, 12, 0, 0, 48, -2.25f, -0.25f, -2.25f, 4.5f, 12.5f, 4.5f, false, 4, 12, 4);
        }

        // === управление: перетаскивание крутит, колесо — зум

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus(); // иначе колесо мыши не дойдёт до контрола
            // Capture keeps mouse moves arriving while the button is held, even after the cursor
            // leaves the control.
            if (e.Button == MouseButtons.Left) { _drag = true; _last = e.Location; Capture = true; }
        }

        /// <summary>
        /// Focusing on hover lets the wheel zoom without a click first.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e) { base.OnMouseEnter(e); Focus(); }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!_drag) return;
            // 0.012 rad per pixel: a 100-pixel horizontal drag turns the model 1.2 rad, about 69°;
            // yaw is left unbounded so the model can spin freely.
            _yaw += (e.X - _last.X) * 0.012f;
            // Pitch is clamped to ±1.45 rad, just short of a quarter turn (≈1.571), so the view
            // can't tip over the top; dragging downward lowers pitch.
            _pitch = Clamp(_pitch - (e.Y - _last.Y) * 0.012f, -1.45f, 1.45f);
            _last = e.Location;
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            _drag = false;
            Capture = false;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // Each notch multiplies or divides by 1.12 within 0.4..3; from 1, ten notches up give
            // 1.12^10 ≈ 3.1, clamped to 3. A zero Delta counts as zooming out.
            _zoom = Clamp(_zoom * (e.Delta > 0 ? 1.12f : 1f / 1.12f), 0.4f, 3f);
            Invalidate();
        }

        static float Clamp(float v, float lo, float hi) { return v < lo ? lo : v > hi ? hi : v; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_tex == null || _mesh.Count == 0) return;
            // Sizes are floored at 1 so a zero-sized control still gets valid buffers and a valid
            // Bitmap.
            int W = Math.Max(ClientSize.Width, 1), H = Math.Max(ClientSize.Height, 1);
            var px = new int[W * H];
            var depth = new float[W * H];
            const int bg = unchecked((int)0xFF1B171B); // фон
            // Depth starts at negative infinity because Raster keeps the fragment with the larger
            // z.
            for (int i = 0; i < px.Length; i++) { px[i] = bg; depth[i] = float.NegativeInfinity; }

            // The fit is about 18 units wide and 36 tall; a 360×540 window gives min(20, 15) = 15
            // pixels per unit at zoom 1.
            float scale = Math.Min(W / 18f, H / 36f) * _zoom;
            float cx = W * 0.5f, cy = H * 0.5f;   // точка камеры — центр окна
            const float cy0 = 8.125f; // середина модели по высоте: вращаемся вокруг центра
            // Sines and cosines are computed once per frame and shared by both meshes.
            float sy = (float)Math.Sin(_yaw), cyy = (float)Math.Cos(_yaw);
            float sp = (float)Math.Sin(_pitch), cp = (float)Math.Cos(_pitch);

            // The body is drawn first; cape pixels then replace body pixels only where the cape is
            // nearer.
            RenderMesh(_mesh, _tex, _texW, _texH, px, depth, W, H, scale, cx, cy, cy0, sy, cyy, sp, cp);
            // плащ — после тела, общий z-буфер
            if (_capeTex != null && _capeMesh.Count > 0)
                RenderMesh(_capeMesh, _capeTex, _capeW, _capeH, px, depth, W, H, scale, cx, cy, cy0, sy, cyy, sp, cp);

            using (Bitmap bmp = new Bitmap(W, H, PixelFormat.Format32bppArgb))
            {
                // The buffer is packed rows of W pixels, matching the bitmap's 4-byte-per-pixel
                // layout, so one copy fills it; the bitmap matches the client size, so drawing it
                // unscaled covers the control.
                BitmapData d = bmp.LockBits(new Rectangle(0, 0, W, H), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                Marshal.Copy(px, 0, d.Scan0, px.Length);
                bmp.UnlockBits(d);
                e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                e.Graphics.DrawImageUnscaled(bmp, 0, 0);
            }
        }

        // Поворот и проекция вершин меша (тела или плаща), затем растеризация его треугольников
        void RenderMesh(List<Vert> mesh, int[] tex, int tw, int th, int[] px, float[] depth, int W, int H,
                        float scale, float cx, float cy, float cy0, float sy, float cyy, float sp, float cp)
        {
            // Each group of three Verts becomes 18 floats in tris: three vertices of screen x,
            // screen y, depth, u, v and shade.
            int n = mesh.Count / 3;
            var tris = new float[n * 18]; // x,y,z,u,v,s
            for (int f = 0; f < n; f++)
            {
                for (int k = 0; k < 3; k++)
                {
                    var v = mesh[f * 3 + k];
                    // Yaw turns the model about the Y axis, then pitch turns it about the X axis
                    // through its middle (y = cy0). The projection is orthographic: depth only
                    // feeds the z-buffer and never scales x or y.
                    float x1 = v.X * cyy + v.Z * sy;
                    float z1 = -v.X * sy + v.Z * cyy;
                    float y1 = (v.Y - cy0) * cp - z1 * sp;
                    float z2 = (v.Y - cy0) * sp + z1 * cp;
                    int o = (f * 3 + k) * 6;
                    tris[o] = cx + x1 * scale;
                    // Screen Y points down, like model Y, so the head at y = -8 ends up above the
                    // legs. With cy0 subtracted before pitch, the model's middle stays at the
                    // window centre.
                    tris[o + 1] = cy + y1 * scale;
                    // Raster's depth test treats a larger z2 as nearer.
                    tris[o + 2] = z2;
                    tris[o + 3] = v.U; tris[o + 4] = v.V; tris[o + 5] = v.S;
                }
            }
            // Triangles are filled in mesh order, but the depth buffer, not this order, decides
            // visibility.
            for (int f = 0; f < n; f++)
                Raster(px, depth, W, H, tris, f * 18, tex, tw, th);
        }

        // Умножение цвета на яркость грани (альфа без изменений)
        static int Shade(int c, float s)
        {
            // Each colour channel is scaled by s and capped at 255; e.g. a red of 200 on a 0.6
            // side becomes 120.
            int a = (c >> 24) & 255;
            int r = (int)(((c >> 16) & 255) * s); if (r > 255) r = 255;
            int g = (int)(((c >> 8) & 255) * s); if (g > 255) g = 255;
            int b = (int)((c & 255) * s); if (b > 255) b = 255;
            return (a << 24) | (r << 16) | (g << 8) | b;
        }

        // Заливка одного треугольника с z-буфером и UV-текстурой пикселя (барицентрика)
        void Raster(int[] px, float[] depth, int W, int H, float[] tris, int o, int[] tex, int tw, int th)
        {
            float x0 = tris[o], y0 = tris[o + 1], z0 = tris[o + 2];
            float u0 = tris[o + 3], v0 = tris[o + 4], S0 = tris[o + 5];
            float x1 = tris[o + 6], y1 = tris[o + 7], z1 = tris[o + 8];
            float u1 = tris[o + 9], v1 = tris[o + 10], S1 = tris[o + 11];
            float x2 = tris[o + 12], y2 = tris[o + 13], z2 = tris[o + 14];
            float u2 = tris[o + 15], v2 = tris[o + 16], S2 = tris[o + 17];
            // det is twice the signed screen area; a near-zero value means an edge-on or collapsed
            // face, with nothing to fill and no safe division below.
            float det = (x1 - x0) * (y2 - y0) - (y1 - y0) * (x2 - x0);
            if (Math.Abs(det) < 1e-9f) return;
            // The bounding box is clipped to the window; a triangle wholly outside leaves an empty
            // range and returns.
            int miX = Math.Max(0, (int)Math.Floor(Math.Min(x0, Math.Min(x1, x2))));
            int maX = Math.Min(W - 1, (int)Math.Ceiling(Math.Max(x0, Math.Max(x1, x2))));
            int miY = Math.Max(0, (int)Math.Floor(Math.Min(y0, Math.Min(y1, y2))));
            int maY = Math.Min(H - 1, (int)Math.Ceiling(Math.Max(y0, Math.Max(y1, y2))));
            if (miX > maX || miY > maY) return;
            for (int yy = miY; yy <= maY; yy++)
            {
                // Pixels are sampled at their centres.
                float py = yy + 0.5f;
                for (int xx = miX; xx <= maX; xx++)
                {
                    float px_ = xx + 0.5f;
                    float a1 = px_ - x0, b1 = py - y0;
                    // w1 and w2 solve point = p0 + w1·(p1−p0) + w2·(p2−p0) by Cramer's rule;
                    // dividing by the signed det makes them correct for either winding.
                    float w1 = (a1 * (y2 - y0) - b1 * (x2 - x0)) / det;
                    float w2 = (b1 * (x1 - x0) - a1 * (y1 - y0)) / det;
                    float w0 = 1 - w1 - w2;
                    // The small negative tolerance lets pixels on an edge shared by two triangles
                    // be filled by both, so no background seam shows between them.
                    if (w0 < -0.001f || w1 < -0.001f || w2 < -0.001f) continue;
                    // Linear screen-space interpolation of z, u and v is exact here because the
                    // projection is orthographic; within a face all shades are equal and the
                    // weights sum to 1, so the shade comes out unchanged.
                    float z = w0 * z0 + w1 * z1 + w2 * z2;
                    int i = yy * W + xx;
                    // On equal depth the earlier fragment is kept.
                    if (z <= depth[i]) continue;
                    float u = (w0 * u0 + w1 * u1 + w2 * u2) * tw;
                    float v = (w0 * v0 + w1 * v1 + w2 * v2) * th;
                    // u and v return to texel coordinates and are clamped, since the tolerance or
                    // a coordinate of exactly 1 would otherwise index past the edge; sampling
                    // takes the nearest texel.
                    int ix = (int)u; if (ix < 0) ix = 0; else if (ix >= tw) ix = tw - 1;
                    int iy = (int)v; if (iy < 0) iy = 0; else if (iy >= th) iy = th - 1;
                    int t = tex[iy * tw + ix];
                    // Skipped texels write neither colour nor depth, so surfaces behind a
                    // see-through overlay texel stay visible.
                    if (((t >> 24) & 255) < 25) continue; // прозрачный пиксель скина — насквозь
                    depth[i] = z;
                    px[i] = Shade(t, w0 * S0 + w1 * S1 + w2 * S2); // фейковая тень
                }
            }
        }
    }
}
