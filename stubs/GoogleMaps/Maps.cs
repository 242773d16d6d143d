// Stands in for Google Play services Maps: the map fragment hands the app its map once its view exists;
// the map draws nothing and records the markers and the camera it is given, which its view shows the host.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Gms.Maps
{
	public sealed class MapsInitializer
	{
		public enum Renderer
		{
			Legacy,
			Latest,
		}

		/// <summary>
		/// The callback gets the preferred renderer exactly as passed, whereas the real SDK reports
		/// the renderer it actually initialized, which may differ.
		/// </summary>
		public static int Initialize(Context context, Renderer preferredRenderer, IOnMapsSdkInitializedCallback callback)
		{
			callback?.OnMapsSdkInitialized(preferredRenderer);
			return 0;
		}
	}

	public interface IOnMapsSdkInitializedCallback
	{
		void OnMapsSdkInitialized(MapsInitializer.Renderer renderer);
	}

	public interface IOnMapReadyCallback
	{
		void OnMapReady(GoogleMap googleMap);
	}

	public sealed class GoogleMapOptions : Java.Lang.Object
	{
		internal int MapType;
		internal bool ZoomControls = true, Compass = true;

		public GoogleMapOptions InvokeMapType(int mapType)
		{
			MapType = mapType;
			return this;
		}

		public GoogleMapOptions InvokeZoomControlsEnabled(bool enabled)
		{
			ZoomControls = enabled;
			return this;
		}

		public GoogleMapOptions InvokeCompassEnabled(bool enabled)
		{
			Compass = enabled;
			return this;
		}
	}

	public sealed class CameraUpdate : Java.Lang.Object
	{
		internal LatLng Target;
		internal float Zoom;
	}

	public static class CameraUpdateFactory
	{
		public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate { Target = latLng, Zoom = zoom };
	}

	/// <summary>Keeps its markers and camera; moving the camera tells the move and idle listeners.</summary>
	public sealed class GoogleMap : Java.Lang.Object
	{
		public const int MapTypeNormal = 1;
		readonly List<Marker> markers = new List<Marker>();
		readonly View view;
		IOnCameraMoveListener moveListener;
		IOnCameraIdleListener idleListener;
		CameraUpdate camera;

		internal GoogleMap(View view)
		{
			this.view = view;
		}

		public Marker AddMarker(MarkerOptions options)
		{
			var marker = new Marker(options.Position, options.Title);
			markers.Add(marker);
			Show();
			return marker;
		}

		public void SetOnCameraMoveListener(IOnCameraMoveListener listener) => moveListener = listener;

		public void SetOnCameraIdleListener(IOnCameraIdleListener listener) => idleListener = listener;

		public void MoveCamera(CameraUpdate update)
		{
			camera = update;
			Show();
			// Both listeners run synchronously inside MoveCamera, one after the other, while the
			// real map calls them later on the UI thread as the camera moves and then settles.
			moveListener?.OnCameraMove();
			idleListener?.OnCameraIdle();
		}

		void Show() => view.HostState = string.Join(" ", new[] { camera == null ? null : "camera=" + camera.Target + " zoom=" + camera.Zoom.ToString(CultureInfo.InvariantCulture) }
			.Concat(markers.Select(m => "marker=\"" + m.Title + "\"@" + m.Position)).Where(s => s != null));

		public interface IOnCameraMoveListener
		{
			void OnCameraMove();
		}

		public interface IOnCameraIdleListener
		{
			void OnCameraIdle();
		}
	}

	public class MapView : FrameLayout
	{
		public MapView(Context context)
			: base(context)
		{
		}
	}

	/// <summary>A map in a fragment; GetMapAsync calls back on the UI thread once the view is made.</summary>
	public class SupportMapFragment : AndroidX.Fragment.App.Fragment
	{
		readonly List<IOnMapReadyCallback> pending = new List<IOnMapReadyCallback>();
		GoogleMap map;

		/// <summary>
		/// The options are dropped, so map type, zoom controls and compass never take effect here,
		/// unlike the real factory, which applies them to the map it creates.
		/// </summary>
		public static SupportMapFragment NewInstance(GoogleMapOptions options) => new SupportMapFragment();

		public void GetMapAsync(IOnMapReadyCallback callback)
		{
			pending.Add(callback);
			Ready();
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => new MapView(inflater.Context);

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			map = new GoogleMap(view);
			Ready();
		}

		void Ready()
		{
			if (map == null)
				return;
			foreach (var callback in pending.ToList())
				new Handler(Looper.MainLooper).Post(() => callback.OnMapReady(map));
			pending.Clear();
		}
	}
}

namespace Android.Gms.Maps.Model
{
	public sealed class LatLng : Java.Lang.Object
	{
		public LatLng(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		public double Latitude { get; }

		public double Longitude { get; }

		public override string ToString() => Latitude.ToString(CultureInfo.InvariantCulture) + "," + Longitude.ToString(CultureInfo.InvariantCulture);
	}

	public sealed class MarkerOptions : Java.Lang.Object
	{
		internal LatLng Position;
		internal string Title;

		public MarkerOptions SetPosition(LatLng position)
		{
			Position = position;
			return this;
		}

		public MarkerOptions SetTitle(string title)
		{
			Title = title;
			return this;
		}
	}

	public sealed class Marker : Java.Lang.Object
	{
		internal Marker(LatLng position, string title)
		{
			Position = position;
			Title = title;
		}

		public LatLng Position { get; }

		public string Title { get; }
	}
}
