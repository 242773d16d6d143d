// Stands in for the AndroidX libraries (Fragment, AppCompat, ConstraintLayout, Core). The fragment and its
// activity are the Support library's (Support.cs), under their AndroidX names; a dialog fragment shows its
// view as a dialog over the activity from start until it is dismissed or its dialog is cancelled.
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.Fragment.App
{
	[Register("androidx/fragment/app/Fragment")]
	public class Fragment : Android.Support.V4.App.Fragment
	{
	}

	[Register("androidx/fragment/app/FragmentActivity")]
	public class FragmentActivity : Android.Support.V4.App.FragmentActivity
	{
	}

	[Register("androidx/fragment/app/DialogFragment")]
	public class DialogFragment : Fragment
	{
		public Dialog Dialog { get; private set; }

		public bool Cancelable { get; set; } = true;

		internal int Style { get; private set; }

		int theme;

		public virtual int Theme => theme;

		public void SetStyle(int style, int theme)
		{
			Style = style;
			this.theme = theme;
		}

		/// <summary>Adds the fragment (with no container) to the manager; its dialog shows once it starts.</summary>
		public void Show(Android.Support.V4.App.FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).Commit();

		public virtual Dialog OnCreateDialog(Android.OS.Bundle savedInstanceState) => new Dialog(Activity);

		public override void OnActivityCreated(Android.OS.Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);
			Dialog = OnCreateDialog(savedInstanceState);
			if (View != null)
				Dialog.SetContentView(View);
			Dialog.SetCancelable(Cancelable);
			Dialog.CancelEvent += (sender, e) => OnCancel(Dialog);
			Dialog.DismissEvent += (sender, e) => Dismiss();
		}

		public override void OnStart()
		{
			base.OnStart();
			Dialog?.Show();
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();
			Dialog?.Dismiss();
		}

		public virtual void OnCancel(Dialog dialog)
		{
		}

		/// <summary>Closes the dialog and removes the fragment.</summary>
		public virtual void Dismiss()
		{
			if (dismissed)
				return;
			dismissed = true;
			Dialog?.Dismiss();
			if (IsAdded)
				FragmentManager.BeginTransaction().Remove(this).Commit();
		}

		bool dismissed;
	}

	[Register("androidx/fragment/app/FragmentContainerView")]
	public class FragmentContainerView : FrameLayout
	{
		public FragmentContainerView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}
	}
}

namespace AndroidX.AppCompat.App
{
	[Register("androidx/appcompat/app/AppCompatActivity")]
	public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
	{
	}

	[Register("androidx/appcompat/app/AppCompatDialogFragment")]
	public class AppCompatDialogFragment : AndroidX.Fragment.App.DialogFragment
	{
	}

	/// <summary>A dialog with a title, a message and up to two buttons; a button runs its handler, then
	/// closes the dialog.</summary>
	public class AlertDialog : Dialog
	{
		internal AlertDialog(Context context)
			: base(context)
		{
		}

		public class Builder : Java.Lang.Object
		{
			readonly AlertDialog dialog;
			readonly LinearLayout content;
			readonly TextView message;

			public Builder(Context context)
			{
				dialog = new AlertDialog(context);
				content = new LinearLayout(context);
				message = new TextView(context);
				content.AddView(message);
				dialog.SetContentView(content);
			}

			public Builder SetTitle(string title)
			{
				dialog.SetTitle(title);
				return this;
			}

			public Builder SetMessage(string text)
			{
				message.Text = text;
				return this;
			}

			public Builder SetCancelable(bool cancelable)
			{
				dialog.SetCancelable(cancelable);
				return this;
			}

			Builder Button(string text, EventHandler<DialogClickEventArgs> handler, int which)
			{
				var button = new Button(dialog.Context) { Text = text };
				button.Click += (sender, e) =>
				{
					handler?.Invoke(dialog, new DialogClickEventArgs(which));
					dialog.Dismiss();
				};
				content.AddView(button);
				return this;
			}

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(text, handler, -1);

			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(text, handler, -2);

			public AlertDialog Create() => dialog;

			public AlertDialog Show()
			{
				dialog.Show();
				return dialog;
			}
		}
	}
}

namespace AndroidX.ConstraintLayout.Widget
{
	[Register("androidx/constraintlayout/widget/ConstraintLayout")]
	public class ConstraintLayout : ViewGroup
	{
		public ConstraintLayout(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}
	}
}

namespace AndroidX.Core.Content
{
	public static class ContextCompat
	{
		public static int GetColor(Context context, int id) => context.Resources.GetColor(id, null);
	}
}
