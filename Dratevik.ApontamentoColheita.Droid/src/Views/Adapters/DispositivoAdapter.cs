/*
 * Shows Bluetooth devices in an Android list, one row per device, giving the device's name or,
 * when the name is blank, its hardware address. Each row reuses the recycled view when one is
 * passed in, and otherwise inflates a new row layout. The device list is public and can be
 * replaced, and Count reads it on each call.
 */
using System.Collections.Generic;
using Android.Bluetooth;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Dratevik.ApontamentoColheita.Droid.Views.Adapters
{
    public class DispositivoAdapter : BaseAdapter
    {
        private readonly Context _context;

        public IList<BluetoothDevice> Dispositivos { get; set; }

        public override int Count => Dispositivos.Count;

        public DispositivoAdapter(Context context)
        {
            _context = context;
            Dispositivos = new List<BluetoothDevice>();
        }

        public DispositivoAdapter(Context context, IList<BluetoothDevice> dispositivos)
        {
            _context = context;
            Dispositivos = dispositivos;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            // Item ids are row positions, so an id changes if the list is reordered.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {                      
            var view = convertView ?? LayoutInflater.From (parent.Context).Inflate (Resource.Layout.RowDispositivoBluetooth, parent, false);
            
            var layout = view.FindViewById<LinearLayout>(Resource.Id.llt_row);
            var textView = view.FindViewById<TextView>(Resource.Id.tv_endereco);

            if (Dispositivos != null && Dispositivos.Count > 0)
            {
                // A name that is null, empty or only whitespace falls back to the address.
                var nomeDispositivo = Dispositivos[position].Name;

                if(!string.IsNullOrWhiteSpace(nomeDispositivo))
                    textView.Text = nomeDispositivo;
                else
                    textView.Text = Dispositivos[position].Address;
            }
                        
            // The color is set on every call because a recycled row keeps its old color. Position
            // 0 gets linha_impar, position 1 gets linha_par, and the colors alternate from there.
            if (position % 2 == 0)
                layout.SetBackgroundColor(new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(_context, Resource.Color.linha_impar)));
            else
                layout.SetBackgroundColor(new Android.Graphics.Color(Android.Support.V4.Content.ContextCompat.GetColor(_context, Resource.Color.linha_par)));
        
            return view;
        }
    }
}
