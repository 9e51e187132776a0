/*
 * Reads a weight from a USB HID scale when clicked and writes it, converted, into a bound control.
 * A click does nothing while the bound control is disabled. Otherwise it looks for a device whose
 * Product equals ProductName, and opens the scale-setup form when ProductName is empty or no
 * device matches. The reading arrives through a private TextBox handed to GetWeight. That box's
 * TextChanged handler copies the manager's debug data and weight type before converting.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace SelbeNo.myControls
{
  class WeightButton : Button
  {
    private Control boundControl;
    private GlobalInfo.scaleWeightType weightType;

    public GlobalInfo.scaleWeightType WeightType
    {
      get { return weightType; }
    }

    public string DebugData
    {
      get { return debugData; }
    }


    /// <summary>
    /// Never placed on a form. It only serves as the target handed to GetWeight, so text set on it
    /// drives the TextChanged handler attached in the constructor.
    /// </summary>
    private TextBox weightControl = new TextBox();

    private string debugData = string.Empty;

    /// <summary>
    /// Starts from the configured scale name; an empty value makes a click open the setup form
    /// instead of reading.
    /// </summary>
    private string productName = GlobalInfo.Info.Scale;


    public WeightButton(Control bindTo)
    {
      boundControl = bindTo;
      this.Text = R.gcScale.ToString();
      this.Click += new EventHandler(thisClick);
      this.BackColor = SystemColors.ButtonFace;

      weightControl.TextChanged += (s, e) =>
      {
        debugData = GlobalInfo.UsbScaleManager.DebugData;
        // weightType must be refreshed before convertedWeight runs, because the conversion
        // branches on it.
        weightType = GlobalInfo.UsbScaleManager.WeightType;


        boundControl.Text = convertedWeight(weightControl.Text);
      };
    }

    /// <summary>
    /// An English reading is divided by 16, so 32 gives "2.00"; other readings are multiplied by
    /// 2.20462262185, so 1 gives "2.20". Text that does not parse passes through as it is.
    /// </summary>
    private String convertedWeight(String weight)
    {
      Decimal d;
      if (Decimal.TryParse(weight, out d))
      {
        if (weightType == GlobalInfo.scaleWeightType.English)
        {
          return (d / 16M).ToString("##0.#0");
        }
        else
        {
          return (d * 2.20462262185M).ToString("##0.#0");
        }
      }

      return weight;
    }

    internal string ProductName
    {
      get
      {
        return productName;
      }
      set
      {
        productName = value;
      }
    }

    private void thisClick(object sender, EventArgs e)
    {
      if (!boundControl.Enabled)
        return;

      if (String.IsNullOrEmpty(ProductName))
      {
        gmdlMain.ShowSetScale(new InputForm());

      }
      else
      {
        gclsUsbScale usbScale = GlobalInfo.UsbScaleManager;
        GlobalInfo.hidDevice[] devices = usbScale.DeviceList;

        Boolean deviceFound = false;



        foreach (GlobalInfo.hidDevice device in devices)
        {
          if (device.Product == ProductName)
          {
            try
            {
              usbScale.GetWeight(device.Product, weightControl);
            }
            catch (Exception ex)
            {
              Window.mBoxError(ex.Message);
            }
            // The search stops at the first match, and a failing GetWeight still counts as found,
            // so the setup form opens only when no device name matched.
            deviceFound = true;
            break;
          }
        }
        if (!deviceFound)
        {
          Window.mBoxError("Device not found");
          gmdlMain.ShowSetScale(new InputForm());
        }
      }
    }
  }
}
