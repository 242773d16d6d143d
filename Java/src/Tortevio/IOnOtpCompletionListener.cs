/*
 * Declares the managed side of the Java OnOtpCompletionListener callback, bound through Register
 * attributes to an invoker type.
 */
using System;
using Android.Runtime;

namespace Tortevio
{
	[global::Android.Runtime.Register ("com/tortevio/OnOtpCompletionListener", "", "Tortevio.IOnOtpCompletionListenerInvoker")]
	public interface IOnOtpCompletionListener : IJavaObject, IDisposable {

		/// <summary>
		/// Binds the Java onOtpCompleted(String) method to this member.
		/// </summary>
		[global::Android.Runtime.Register ("onOtpCompleted", "(Ljava/lang/String;)V", "GetOnOtpCompleted_Ljava_lang_String_Handler:Tortevio.IOnOtpCompletionListenerInvoker, BrineZo.OtpView")]
		void OnOtpCompleted (string otp);
	}
}
