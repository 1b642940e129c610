/*
 * Copies what a WPF element shows onto a GDI+ surface. GetVisualDrawing walks the visual tree and
 * builds a DrawingGroup for each visual, holding its transform with the offset applied, its clip,
 * its opacity, its own drawing and its children's groups. Render then replays that tree on a
 * Graphics. It saves and restores state per group so transforms and clips stay confined to a
 * subtree, and it multiplies opacity on the way down. Geometries are flattened to polylines, glyph
 * runs are filled as outlines, and bitmaps go through PNG. Only solid-colour brushes and pens
 * produce output; any other brush or drawing type draws nothing. RenderDrawingToGraphics applies
 * the WPF-unit-to-millimetre scale once, at the root.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Gdi = System.Drawing;
using Drawing2D = System.Drawing.Drawing2D;

namespace Dorlalix.P5.WPF.Utils.Wpf2Gdi
{
  /// <summary>Перенос изображения элемента WPF на плоскость GDI+. </summary>
  public static class WpfGdiRenderer
  {
    /// <summary>Миллиметров в единице WPF (1/96 дюйма). </summary>
    private const float MM_PER_WPF_UNIT = 25.4f / WpfRenderer.DPI;

    /// <summary>Цвет GDI+ с теми же A, R, G, B. </summary>
    public static Gdi.Color ToGdiPlus(this Color color)
    {
      // Copies the A, R, G and B channels as they are.
      return Gdi.Color.FromArgb(color.A, color.R, color.G, color.B);
    }

    /// <summary>То, что элемент показывает при текущей разметке, одним рисунком WPF. </summary>
    /// <param name="element">Элемент WPF.</param>
    public static Drawing GetDrawingFromXaml(FrameworkElement element)
    {
      // Offsets and transforms are read through VisualTreeHelper, so the element should already
      // have been laid out for the drawing to match what it shows.
      return GetVisualDrawing(element);
    }

    /// <summary>Рисует рисунок WPF средствами GDI+ в плоскость, размеченную в миллиметрах. </summary>
    /// <param name="drawing">Рисунок WPF.</param>
    /// <param name="graphics">Плоскость GDI+ (единица - миллиметр).</param>
    public static void RenderDrawingToGraphics(Drawing drawing, Gdi.Graphics graphics)
    {
      // Saving and restoring keeps the millimetre scale from leaking into the caller's Graphics.
      // For example, 96 WPF units times 25.4/96 gives 25.4 mm.
      Drawing2D.GraphicsState state = graphics.Save();
      graphics.ScaleTransform(MM_PER_WPF_UNIT, MM_PER_WPF_UNIT);
      // The root starts at full opacity.
      Render(drawing, graphics, 1);
      graphics.Restore(state);
    }

    private static DrawingGroup GetVisualDrawing(Visual visual)
    {
      var group = new DrawingGroup();
      // Matrix is a struct, so Translate changes only this local copy. It appends the offset after
      // the visual's own transform; with an identity transform and an offset of (10, 5), the
      // result is a plain translation by 10 and 5.
      Transform transform = VisualTreeHelper.GetTransform(visual);
      Matrix matrix = transform != null ? transform.Value : Matrix.Identity;
      Vector offset = VisualTreeHelper.GetOffset(visual);
      matrix.Translate(offset.X, offset.Y);
      group.Transform = new MatrixTransform(matrix);
      // The clip and opacity are placed on the group so that Render applies them to the visual's
      // own content and to all of its children.
      group.ClipGeometry = VisualTreeHelper.GetClip(visual);
      group.Opacity = VisualTreeHelper.GetOpacity(visual);

      // The visual's own content is added before its children, so children are painted on top of
      // it.
      DrawingGroup own = VisualTreeHelper.GetDrawing(visual);
      if (own != null)
        group.Children.Add(own);
      for (int i = 0; i < VisualTreeHelper.GetChildrenCount(visual); i++)
      {
        // GetChild returns a DependencyObject; any child that is not a Visual is skipped.
        Visual child = VisualTreeHelper.GetChild(visual, i) as Visual;
        if (child != null)
          group.Children.Add(GetVisualDrawing(child));
      }
      return group;
    }

    private static void Render(Drawing drawing, Gdi.Graphics graphics, double opacity)
    {
      if (drawing is DrawingGroup)
      {
        var group = (DrawingGroup)drawing;
        // Each group saves and restores state, so its transform and clip end when its subtree
        // ends.
        Drawing2D.GraphicsState state = graphics.Save();
        if (group.Transform != null)
        {
          Matrix m = group.Transform.Value;
          // The WPF matrix is copied element by element. MultiplyTransform prepends by default, so
          // the group's transform acts inside its parent's coordinates.
          graphics.MultiplyTransform(new Drawing2D.Matrix((float)m.M11, (float)m.M12, (float)m.M21, (float)m.M22, (float)m.OffsetX, (float)m.OffsetY));
        }
        // Intersect mode means nested clips can only narrow the drawable area.
        if (group.ClipGeometry != null)
          using (Drawing2D.GraphicsPath clip = ToPath(group.ClipGeometry))
            graphics.SetClip(clip, Drawing2D.CombineMode.Intersect);
        // Opacity compounds down the tree: a group at 0.5 inside a parent at 0.5 draws its
        // children at 0.25.
        foreach (Drawing child in group.Children)
          Render(child, graphics, opacity * group.Opacity);
        graphics.Restore(state);
      }
      else if (drawing is GeometryDrawing)
      {
        var geometryDrawing = (GeometryDrawing)drawing;
        // A geometry drawing without geometry draws nothing.
        if (geometryDrawing.Geometry == null)
          return;
        using (Drawing2D.GraphicsPath path = ToPath(geometryDrawing.Geometry))
        {
          Fill(graphics, geometryDrawing.Brush, path, opacity);
          Pen pen = geometryDrawing.Pen;
          // Only the pen's colour and thickness are used, and the thickness is in the units of the
          // current transform.
          if (pen != null && pen.Brush is SolidColorBrush)
            using (var gdiPen = new Gdi.Pen(ToGdiColor(pen.Brush, opacity), (float)pen.Thickness))
              graphics.DrawPath(gdiPen, path);
        }
      }
      else if (drawing is GlyphRunDrawing)
      {
        var glyphRunDrawing = (GlyphRunDrawing)drawing;
        // Glyphs are turned into an outline and filled with the foreground brush; no stroke is
        // drawn.
        using (Drawing2D.GraphicsPath path = ToPath(glyphRunDrawing.GlyphRun.BuildGeometry()))
          Fill(graphics, glyphRunDrawing.ForegroundBrush, path, opacity);
      }
      else if (drawing is ImageDrawing)
      {
        var imageDrawing = (ImageDrawing)drawing;
        var source = imageDrawing.ImageSource as BitmapSource;
        // Image sources that are not BitmapSource draw nothing.
        if (source == null)
          return;
        // The bitmap is encoded to PNG in memory so that GDI+ can load it as a Bitmap.
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(source));
        using (var stream = new MemoryStream())
        {
          encoder.Save(stream);
          using (var bitmap = new Gdi.Bitmap(stream))
          using (var attributes = new Gdi.Imaging.ImageAttributes())
          {
            // A new ColorMatrix is the identity, so setting Matrix33 only scales alpha by the
            // accumulated opacity.
            attributes.SetColorMatrix(new Gdi.Imaging.ColorMatrix { Matrix33 = (float)opacity });
            Rect r = imageDrawing.Rect;
            // The three points map the upper-left, upper-right and lower-left corners, so the
            // whole bitmap is stretched over the target rectangle.
            var corners = new[] { ToGdi(r.TopLeft), ToGdi(r.TopRight), ToGdi(r.BottomLeft) };
            graphics.DrawImage(bitmap, corners, new Gdi.RectangleF(0, 0, bitmap.Width, bitmap.Height), Gdi.GraphicsUnit.Pixel, attributes);
          }
        }
      }
    }

    private static void Fill(Gdi.Graphics graphics, Brush brush, Drawing2D.GraphicsPath path, double opacity)
    {
      // Any brush other than SolidColorBrush leaves the path unfilled.
      if (brush is SolidColorBrush)
        using (var gdiBrush = new Gdi.SolidBrush(ToGdiColor(brush, opacity)))
          graphics.FillPath(gdiBrush, path);
    }

    private static Gdi.Color ToGdiColor(Brush solidBrush, double opacity)
    {
      Color color = ((SolidColorBrush)solidBrush).Color;
      // Alpha is the colour's A times the brush opacity times the accumulated opacity. For
      // example, 255 × 1 × 0.5 truncates to 127. The R, G and B values are kept.
      return Gdi.Color.FromArgb((int)(color.A * solidBrush.Opacity * opacity), color.ToGdiPlus());
    }

    private static Gdi.PointF ToGdi(Point point)
    {
      return new Gdi.PointF((float)point.X, (float)point.Y);
    }

    /// <summary>Контур GDI+ по ломаной, приближающей геометрию WPF. </summary>
    private static Drawing2D.GraphicsPath ToPath(Geometry geometry)
    {
      // Flattening turns curves and arcs into straight segments, so the code below only has to
      // deal with line segments.
      PathGeometry flat = geometry.GetFlattenedPathGeometry();
      // EvenOdd maps to Alternate and Nonzero maps to Winding, so fills cover the same areas as in
      // WPF.
      var path = new Drawing2D.GraphicsPath(flat.FillRule == FillRule.EvenOdd ? Drawing2D.FillMode.Alternate : Drawing2D.FillMode.Winding);
      foreach (PathFigure figure in flat.Figures)
      {
        var points = new List<Gdi.PointF> { ToGdi(figure.StartPoint) };
        foreach (PathSegment segment in figure.Segments)
        {
          // Only LineSegment and PolyLineSegment are read; a segment of any other type adds no
          // points.
          if (segment is LineSegment)
            points.Add(ToGdi(((LineSegment)segment).Point));
          else if (segment is PolyLineSegment)
            points.AddRange(((PolyLineSegment)segment).Points.Select(ToGdi));
        }
        // A figure that is only its start point is skipped.
        if (points.Count < 2)
          continue;
        // StartFigure keeps each figure separate, so consecutive figures are not joined by a line.
        path.StartFigure();
        path.AddLines(points.ToArray());
        if (figure.IsClosed)
          path.CloseFigure();
      }
      return path;
    }
  }
}
