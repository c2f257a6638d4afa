// Stand-in for the Xamarin Android Support libraries (v4 App/Content/View/Widget, v7 AppCompat/
// RecyclerView/CardView/Helper, Design), the third-party views (Clans.Fab, Com.Github.Vipulasri.Timelineview,
// Akamud.Numericedittext) and Plugin.CurrentActivity: the members the two Android parts call. Plain behaviour as in
// Views.cs; the support Fragment runs on the same FragmentHost as the framework one.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
    public class Fragment : Android.App.Fragment
    {
        public Fragment() { }
        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public new FragmentActivity Activity => (FragmentActivity)base.Activity;
        public new FragmentManager FragmentManager => Host == null ? null : new FragmentManager(Host);
        /// <summary>The support library's form; the framework form (Result) is kept too and is what this one calls by default.</summary>
        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) => base.OnActivityResult(requestCode, (Result)resultCode, data);
    }

    public class DialogFragment : Fragment
    {
        public Dialog Dialog { get; private set; }
        public bool Cancelable { get; set; } = true;
        public virtual Dialog OnCreateDialog(Android.OS.Bundle savedInstanceState) => new Dialog(base.Activity);
        internal void CreateDialog()
        {
            Dialog = OnCreateDialog(null);
            Dialog.SetCancelable(Cancelable);
            Dialog.CancelEvent += (s, e) => Dismiss();
        }
        public virtual void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).Commit();
        public virtual void Dismiss() { if (Host != null) Host.RemoveFragment(this); }
    }

    public class FragmentActivity : Android.App.Activity
    {
        public virtual FragmentManager SupportFragmentManager => new FragmentManager(Fragments);
    }

    public class FragmentManager : Android.App.FragmentManager
    {
        internal FragmentManager(FragmentHost host) : base(host) { }
        public new virtual FragmentTransaction BeginTransaction() => new FragmentTransaction(Host);
        public new virtual Fragment FindFragmentByTag(string tag) => Host.ByTag(tag) as Fragment;
        public new IList<Fragment> Fragments => Host.Active().OfType<Fragment>().ToList();
    }

    public class FragmentTransaction : Android.App.FragmentTransaction
    {
        internal FragmentTransaction(FragmentHost host) : base(host) { }
        public virtual FragmentTransaction Add(int containerViewId, Fragment fragment) => (FragmentTransaction)Op('a', containerViewId, fragment, null);
        public virtual FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => (FragmentTransaction)Op('a', containerViewId, fragment, tag);
        public virtual FragmentTransaction Add(Fragment fragment, string tag) => (FragmentTransaction)Op('a', 0, fragment, tag);
        public virtual FragmentTransaction Replace(int containerViewId, Fragment fragment) => (FragmentTransaction)Op('r', containerViewId, fragment, null);
        public virtual FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => (FragmentTransaction)Op('r', containerViewId, fragment, tag);
        public virtual FragmentTransaction Remove(Fragment fragment) => (FragmentTransaction)Op('x', 0, fragment, null);
        public virtual FragmentTransaction Show(Fragment fragment) => (FragmentTransaction)Op('s', 0, fragment, null);
        public virtual FragmentTransaction Hide(Fragment fragment) => (FragmentTransaction)Op('h', 0, fragment, null);
        public new virtual FragmentTransaction AddToBackStack(string name) { base.AddToBackStack(name); return this; }
    }

    /// <summary>Adds every page's fragment (GetItem) into the ViewPager when it gets this adapter; on NotifyDataSetChanged adds new pages and removes gone ones.</summary>
    public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        readonly FragmentManager _fm;
        List<Fragment> _paginas = new List<Fragment>();
        protected FragmentPagerAdapter(FragmentManager fm) { _fm = fm; }
        public abstract Fragment GetItem(int position);
        internal override void Attach(Android.Support.V4.View.ViewPager pager)
        {
            // Every page's fragment is created and added at once. FragmentPagerAdapter lets the
            // ViewPager create only the current page and the pages next to it, until the user
            // scrolls to the others.
            var atuais = Enumerable.Range(0, Count).Select(GetItem).ToList();
            foreach (var velho in _paginas.Except(atuais).Where(f => f.IsAdded)) _fm.BeginTransaction().Remove(velho).Commit();
            _paginas = atuais;
            for (int i = 0; i < atuais.Count; i++)
                if (!atuais[i].IsAdded) _fm.BeginTransaction().Add(pager.Id, atuais[i], "android:switcher:" + pager.Id + ":" + i).Commit();
            if (pager.CurrentItem >= atuais.Count && atuais.Count > 0) pager.SetCurrentItem(atuais.Count - 1, false);
        }
    }
}

namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        /// <summary>The color of values/colors.xml (grey when the app has none of that name).</summary>
        public static int GetColor(Context context, int id) => Android.Content.Res.AndroidResources.Color(id);
        /// <summary>A blank placeholder image.</summary>
        public static Drawable GetDrawable(Context context, int id) => new GradientDrawable { ResourceId = id };
    }

    public class FileProvider : ContentProvider
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
            => Android.Net.Uri.Parse("content://" + authority + "/" + System.Uri.EscapeDataString(file.AbsolutePath.TrimStart('/')));
    }
}

namespace Android.Support.V4.Graphics.Drawable
{
    /// <summary>Imported by the app, nothing of it is called.</summary>
    public class DrawableCompat : Java.Lang.Object { }
}

namespace Android.Support.V4.View
{
    public static class GravityCompat { public const int Start = 8388611; public const int End = 8388613; }

    public abstract class PagerAdapter : Java.Lang.Object
    {
        internal Action Changed;
        public abstract int Count { get; }
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
        internal virtual void Attach(ViewPager pager) { }
    }

    public class ViewPager : ViewGroup
    {
        PagerAdapter _adapter;
        int _atual;
        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }
        internal event Action AdapterChanged;
        public virtual PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter = value; _atual = 0;
                if (_adapter != null) _adapter.Changed = () => { _adapter.Attach(this); AdapterChanged?.Invoke(); };
                _adapter?.Attach(this);
                AdapterChanged?.Invoke();
            }
        }
        public virtual int CurrentItem { get => _atual; set => SetCurrentItem(value, true); }
        public virtual void SetCurrentItem(int item, bool smoothScroll)
        {
            // The new index is stored as given, with no clamping. ViewPager clamps it to the range
            // 0 to Count - 1, so here CurrentItem can hold a page that does not exist.
            if (item == _atual) return;
            _atual = item;
        }
    }
}

namespace Android.Support.V4.Widget
{
    public class DrawerLayout : ViewGroup
    {
        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool IsOpen { get; private set; }
        /// <summary>
        /// The gravity is ignored, so one flag covers every drawer. DrawerLayout opens only the
        /// drawer at that edge.
        /// </summary>
        public virtual void OpenDrawer(int gravity) => IsOpen = true;
        public virtual void CloseDrawers() => IsOpen = false;
    }

    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context) { }
        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// Nothing in this stub raises Refresh. SwipeRefreshLayout raises it when the user pulls
        /// down; setting Refreshing does not raise it there either.
        /// </summary>
        public event EventHandler Refresh;
        public virtual bool Refreshing { get; set; }
        public virtual void SetColorSchemeResources(params int[] colorResIds) { }
    }
}

namespace Android.Support.V7.App
{
    public abstract class ActionBar : Java.Lang.Object
    {
        /// <summary>
        /// Title is a plain property and is not passed on to the toolbar. With AppCompat, setting
        /// the action bar title sets the Toolbar's title.
        /// </summary>
        public string Title { get; set; }
        public abstract void SetDisplayHomeAsUpEnabled(bool showHomeAsUp);
        public virtual void SetHomeButtonEnabled(bool enabled) { }
        public virtual void Hide() { }
        public virtual void Show() { }
        internal class Padrao : ActionBar
        {
            readonly Android.Support.V7.Widget.Toolbar _toolbar;
            public Padrao(Android.Support.V7.Widget.Toolbar t) { _toolbar = t; }
            public override void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
        }
    }

    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        ActionBar _actionBar;
        public virtual ActionBar SupportActionBar => _actionBar;
        public virtual void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar)
        {
            _actionBar = new ActionBar.Padrao(toolbar) { Title = Title };
            if (toolbar != null) toolbar.Activity = this;
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        internal Android.Support.V7.App.AppCompatActivity Activity;
        public event EventHandler<NavigationClickEventArgs> NavigationClick;
        public string Title { get; set; }
        public class NavigationClickEventArgs : EventArgs { }
    }

    public class SearchView : LinearLayout
    {
        string _query = "";
        public SearchView(Context context) : base(context) { }
        public SearchView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;
        /// <summary>Setting it (as typing does) raises QueryTextChange.</summary>
        public string Query { get => _query; set => SetQuery(value, false); }
        /// <summary>
        /// The submit argument is ignored. SearchView submits the query when it is true.
        /// </summary>
        public void SetQuery(string query, bool submit) => AndroidHost.OnUi(() =>
        {
            query ??= "";
            if (query != _query) { _query = query; QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(false, query)); }
        });
        public class QueryTextChangeEventArgs : EventArgs { public QueryTextChangeEventArgs(bool handled, string newText) { Handled = handled; NewText = newText; } public bool Handled { get; set; } public string NewText { get; } }
    }

    public class AppCompatEditText : EditText
    {
        public AppCompatEditText(Context context) : base(context) { }
        public AppCompatEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected AppCompatEditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class AppCompatTextView : TextView
    {
        public AppCompatTextView(Context context) : base(context) { }
        public AppCompatTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context) { }
        public CardView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public virtual void SetCardBackgroundColor(int color) { }
    }

    /// <summary>Shows one child view per adapter position (OnCreateViewHolder + OnBindViewHolder), rebuilt when the adapter notifies.</summary>
    public class RecyclerView : ViewGroup
    {
        Adapter _adapter;
        readonly List<ViewHolder> _holders = new List<ViewHolder>();
        internal Android.Support.V7.Widget.Helper.ItemTouchHelper.Callback TouchCallback;
        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public virtual bool HasFixedSize { get; set; }
        LayoutManager _lm;
        public virtual void SetLayoutManager(LayoutManager layout) => _lm = layout;
        public virtual Adapter GetAdapter() => _adapter;
        public virtual void SetAdapter(Adapter adapter)
        {
            if (_adapter != null) _adapter.Observers.Remove(this);
            _adapter = adapter;
            if (_adapter != null) _adapter.Observers.Add(this);
            Rows();
        }
        public virtual void SetItemAnimator(ItemAnimator animator) { }

        internal void Rows()
        {
            foreach (var h in _holders) (h as MvvmCross.Binding.BindingContext.IMvxBindingContextOwner)?.BindingContext?.ClearAllBindings();
            RemoveAllViews();
            _holders.Clear();
            if (_adapter == null) return;
            // One holder is created and bound for every adapter position, and none is recycled.
            // RecyclerView creates and binds only the holders its layout manager places on screen.
            for (int i = 0; i < _adapter.ItemCount; i++)
            {
                var vh = _adapter.OnCreateViewHolder(this, _adapter.GetItemViewType(i));
                vh.AdapterPosition = i;
                _adapter.OnBindViewHolder(vh, i);
                _holders.Add(vh);
                AddView(vh.ItemView);
            }
        }
        /// <summary>
        /// Any position in range returns its holder here. RecyclerView returns null for a position
        /// that is not laid out.
        /// </summary>
        public ViewHolder FindViewHolderForAdapterPosition(int position) => position >= 0 && position < _holders.Count ? _holders[position] : null;

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Observers = new List<RecyclerView>();
            public abstract int ItemCount { get; }
            public virtual int GetItemViewType(int position) => 0;
            /// <summary>
            /// The default here is the position. RecyclerView.Adapter returns NO_ID (-1) by
            /// default.
            /// </summary>
            public virtual long GetItemId(int position) => position;
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public void NotifyDataSetChanged() { foreach (var o in Observers.ToList()) o.Rows(); }
            /// <summary>
            /// The whole list is rebuilt here. RecyclerView removes and animates just the one row.
            /// </summary>
            public void NotifyItemRemoved(int position) => NotifyDataSetChanged();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView; }
            public View ItemView { get; }
            public int AdapterPosition { get; internal set; } = -1;
        }

        public abstract class LayoutManager : Java.Lang.Object { }
        public abstract class ItemAnimator : Java.Lang.Object { }
        public abstract class ItemDecoration : Java.Lang.Object { }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context) { }
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { }
    }

    public abstract class SimpleItemAnimator : RecyclerView.ItemAnimator { }
    public class DefaultItemAnimator : SimpleItemAnimator { }
}

namespace Android.Support.V7.Widget.Helper
{
    public class ItemTouchHelper : RecyclerView.ItemDecoration
    {
        public const int Up = 1, Down = 2, Left = 4;
        public const int ActionStateSwipe = 1;
        readonly Callback _callback;
        public ItemTouchHelper(Callback callback) { _callback = callback; }
        /// <summary>
        /// Only the callback is stored, and no touch handling runs, so OnMove, OnSwiped and
        /// OnChildDraw are called only by code that calls them directly.
        /// </summary>
        public virtual void AttachToRecyclerView(RecyclerView recyclerView) { if (recyclerView != null) recyclerView.TouchCallback = _callback; }

        public abstract class Callback : Java.Lang.Object
        {
            protected Callback() { }
            public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);
            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);
            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);
            public virtual void OnChildDraw(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive) { }
            /// <summary>
            /// The result differs from ItemTouchHelper. The library puts swipe|drag in bits 0–7,
            /// swipe in bits 8–15 and drag in bits 16–23. For drag 0 and swipe Left (4), this gives
            /// 4 &lt;&lt; 8 = 1024, while the library gives 4 | 1024 = 1028.
            /// </summary>
            public static int MakeMovementFlags(int dragFlags, int swipeFlags) => (swipeFlags << 8) | dragFlags;
        }
    }
}

namespace Android.Support.Design.Widget
{
    public class CollapsingToolbarLayout : FrameLayout
    {
        public CollapsingToolbarLayout(Context context) : base(context) { }
        public CollapsingToolbarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string Title { get; set; }
        public Drawable ContentScrim { get; set; }
    }

    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public void Show() => Visibility = ViewStates.Visible;
        public void Hide() => Visibility = ViewStates.Gone;
    }

    public class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context context) : base(context) { }
        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string Hint { get; set; }
        public string Error { get; set; }
    }

    public class NavigationView : FrameLayout
    {
        public NavigationView(Context context) : base(context) { }
        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        IOnNavigationItemSelectedListener _ouvinte;
        public virtual IMenu Menu { get; } = new Menu();
        public virtual void SetNavigationItemSelectedListener(IOnNavigationItemSelectedListener listener) => _ouvinte = listener;
        /// <summary>Stand-in: as the user taps menu item ID in the drawer.</summary>
        public bool SelectItem(int id) => AndroidHost.OnUi(() =>
        {
            var item = Menu.FindItem(id) ?? throw new ArgumentException("No menu item " + id);
            return _ouvinte?.OnNavigationItemSelected(item) ?? true;
        });
        public interface IOnNavigationItemSelectedListener : IJavaObject { bool OnNavigationItemSelected(IMenuItem menuItem); }
    }

    public class TabLayout : LinearLayout
    {
        readonly List<Tab> _abas = new List<Tab>();
        Android.Support.V4.View.ViewPager _pager;
        public TabLayout(Context context) : base(context) { }
        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Tab NewTab() => new Tab(this);
        public void AddTab(Tab tab) { tab.Position = _abas.Count; _abas.Add(tab); }
        public void SetupWithViewPager(Android.Support.V4.View.ViewPager viewPager)
        {
            _pager = viewPager;
            Abas();
            viewPager.AdapterChanged += Abas;
        }
        void Abas()
        {
            var viewPager = _pager;
            _abas.Clear();
            var a = viewPager.Adapter;
            for (int i = 0; i < (a?.Count ?? 0); i++) AddTab(NewTab().SetText(a.GetPageTitleFormatted(i)?.ToString()));
        }
        internal void Select(Tab t)
        {
            if (_pager != null) _pager.CurrentItem = t.Position;
        }
        public sealed class Tab : Java.Lang.Object
        {
            readonly TabLayout _pai;
            internal Tab(TabLayout pai) { _pai = pai; }
            public int Position { get; internal set; }
            public string Text { get; private set; }
            public Tab SetText(string text) { Text = text; return this; }
            public Tab SetText(int resId) { Text = Android.Content.Res.AndroidResources.String(resId); return this; }
            /// <summary>As the user taps the tab.</summary>
            public void Select() => AndroidHost.OnUi(() => _pai.Select(this));
        }
    }
}

namespace Clans.Fab
{
    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class FloatingActionMenu : ViewGroup
    {
        public FloatingActionMenu(Context context) : base(context) { }
        public FloatingActionMenu(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool IsOpened { get; private set; }
        public void Open(bool animate) => IsOpened = true;
        public void Close(bool animate) => IsOpened = false;
    }
}

namespace Com.Github.Vipulasri.Timelineview
{
    public class TimelineView : View
    {
        public TimelineView(Context context) : base(context) { }
        public TimelineView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Drawable Marker { get; private set; }
        public void SetMarker(Drawable marker) => Marker = marker;
        public void SetMarker(Drawable marker, int color) => Marker = marker;
    }
}

namespace Akamud.Numericedittext
{
    /// <summary>Digits limits from the layout attributes maxDigitsBeforeDecimal / maxDigitsAfterDecimal (defaults 0 = no limit, 2).</summary>
    public class NumericEditText : EditText
    {
        public NumericEditText(Context context) : base(context) { MaxDigitsAfterDecimal = 2; }
        public NumericEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            MaxDigitsBeforeDecimal = int.TryParse(attrs?.GetAttributeValue(null, "maxDigitsBeforeDecimal"), out var b) ? b : 0;
            MaxDigitsAfterDecimal = int.TryParse(attrs?.GetAttributeValue(null, "maxDigitsAfterDecimal"), out var d) ? d : 2;
        }
        public int MaxDigitsBeforeDecimal { get; set; }
        public int MaxDigitsAfterDecimal { get; set; }
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity { Activity Activity { get; set; } }

    /// <summary>The activity the app's Application class sets through its lifecycle callbacks; the top activity while it sets none.</summary>
    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new Atual();
        class Atual : ICurrentActivity
        {
            Activity _activity;
            public Activity Activity { get => _activity != null && !_activity.IsDestroyed ? _activity : AndroidHost.TopActivity ?? _activity; set => _activity = value; }
        }
    }
}
