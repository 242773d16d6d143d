// Stands in for Xamarin.Android's Android.Runtime: the Java name of a bound or app type, the handle
// ownership of the (IntPtr, JniHandleOwnership) constructors, and the bound-object interface.
using System;

namespace Android.Runtime
{
	/// <summary>The Java name of a type ("android/support/v4/widget/SwipeRefreshLayout" or
	/// "eventapp.android.HomeView"); the stand-in's inflater finds layout element names through it.</summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Constructor)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name)
		{
			Name = name;
		}

		public RegisterAttribute(string name, string signature, string connector)
			: this(name)
		{
		}

		public string Name { get; }
	}

	public enum JniHandleOwnership
	{
		DoNotTransfer = 0,
		TransferLocalRef = 1,
		TransferGlobalRef = 2,
	}

	public interface IJavaObject
	{
		IntPtr Handle { get; }
	}
}
