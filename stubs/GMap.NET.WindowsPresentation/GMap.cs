// Stand-in for the GMap.NET map control (not served by any registry here).
// A plain map: no tiles and no geocoder. It keeps Position, Zoom and Markers and computes
// its screen <-> latitude/longitude conversions from them with the Web Mercator projection
// (256-pixel tiles), centred on Position in the control's actual size.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GMap.NET
{
    public struct PointLatLng
    {
        public PointLatLng(double lat, double lng) { Lat = lat; Lng = lng; }
        public double Lat { get; set; }
        public double Lng { get; set; }
    }

    /// <summary>Top-left corner (Lat is the north edge) and size in degrees.</summary>
    public struct RectLatLng
    {
        public RectLatLng(double lat, double lng, double widthLng, double heightLat)
        {
            Lat = lat; Lng = lng; WidthLng = widthLng; HeightLat = heightLat;
        }
        public double Lat { get; set; }
        public double Lng { get; set; }
        public double WidthLng { get; set; }
        public double HeightLat { get; set; }
    }

    public struct GPoint
    {
        public GPoint(int x, int y) { X = x; Y = y; }
        public int X { get; set; }
        public int Y { get; set; }
    }

    public enum MouseWheelZoomType
    {
        MousePositionAndCenter,
        MousePositionWithoutCenter,
        ViewCenter,
    }
}

// The program names these namespaces in using lines; nothing in them is called.
namespace GMap.NET.MapProviders { internal static class NamespaceMarker { } }
namespace GMap.NET.Internals { internal static class NamespaceMarker { } }

namespace GMap.NET.WindowsPresentation
{
    public class GMapMarker
    {
        public GMapMarker(PointLatLng pos) { Position = pos; }
        public PointLatLng Position { get; set; }
        public UIElement Shape { get; set; }
    }

    public class GMapControl : ItemsControl
    {
        const double TileSize = 256;
        double zoom = 1;

        public GMapControl()
        {
            MinZoom = 1;
            MaxZoom = 17;
            ItemsSource = Markers;
            // A marker shows its Shape; with no tiles there is nothing to place it on.
            var shape = new FrameworkElementFactory(typeof(ContentPresenter));
            shape.SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding("Shape"));
            ItemTemplate = new DataTemplate { VisualTree = shape };
        }

        public ObservableCollection<GMapMarker> Markers { get; } = new ObservableCollection<GMapMarker>();
        public PointLatLng Position { get; set; }
        public int MinZoom { get; set; }
        public int MaxZoom { get; set; }
        public MouseWheelZoomType MouseWheelZoomType { get; set; }
        public MouseButton DragButton { get; set; }

        public double Zoom
        {
            get { return zoom; }
            set { zoom = Math.Max(MinZoom, Math.Min(MaxZoom, value)); }
        }

        double MapSize { get { return TileSize * Math.Pow(2, Zoom); } }

        // Web Mercator: world pixel coordinates at the current zoom.
        Point ToWorld(PointLatLng p)
        {
            double sin = Math.Sin(Math.Max(-85.05112878, Math.Min(85.05112878, p.Lat)) * Math.PI / 180);
            double x = (p.Lng + 180) / 360 * MapSize;
            double y = (0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI)) * MapSize;
            return new Point(x, y);
        }

        PointLatLng FromWorld(double x, double y)
        {
            double lng = x / MapSize * 360 - 180;
            double n = Math.PI - 2 * Math.PI * y / MapSize;
            double lat = 180 / Math.PI * Math.Atan(Math.Sinh(n));
            return new PointLatLng(lat, lng);
        }

        public PointLatLng FromLocalToLatLng(int x, int y)
        {
            Point centre = ToWorld(Position);
            return FromWorld(centre.X + x - ActualWidth / 2, centre.Y + y - ActualHeight / 2);
        }

        public GPoint FromLatLngToLocal(PointLatLng point)
        {
            Point centre = ToWorld(Position), p = ToWorld(point);
            return new GPoint((int)Math.Round(p.X - centre.X + ActualWidth / 2), (int)Math.Round(p.Y - centre.Y + ActualHeight / 2));
        }

        /// <summary>The rectangle around every marker, or null when there is none.</summary>
        public RectLatLng? GetRectOfAllMarkers(string zone)
        {
            if (Markers.Count == 0) return null;
            double north = Markers.Max(m => m.Position.Lat), south = Markers.Min(m => m.Position.Lat);
            double west = Markers.Min(m => m.Position.Lng), east = Markers.Max(m => m.Position.Lng);
            return new RectLatLng(north, west, east - west, north - south);
        }

        /// <summary>Centres the map on the rectangle at the largest zoom that shows all of it.</summary>
        public bool SetZoomToFitRect(RectLatLng rect)
        {
            Position = new PointLatLng(rect.Lat - rect.HeightLat / 2, rect.Lng + rect.WidthLng / 2);
            int fit = MinZoom;
            for (int z = MaxZoom; z >= MinZoom; z--)
            {
                Zoom = z;
                Point nw = ToWorld(new PointLatLng(rect.Lat, rect.Lng));
                Point se = ToWorld(new PointLatLng(rect.Lat - rect.HeightLat, rect.Lng + rect.WidthLng));
                if (se.X - nw.X <= ActualWidth && se.Y - nw.Y <= ActualHeight) { fit = z; break; }
            }
            Zoom = fit;
            return true;
        }

        /// <summary>No geocoder here: the position stays as it is.</summary>
        public bool SetCurrentPositionByKeywords(string keys)
        {
            return false;
        }
    }
}
