/*
 * Manages a Bluetooth LE link to one device through Plugin.BLE. Connect works on a thread-pool
 * thread: it retries the known-device connect, asks for a larger MTU, then GetCharacteristics
 * looks up the device-info, app and OTA characteristics, subscribes to notifications, marks the
 * link up and starts the manager's data fetch. Adapter and Bluetooth-state events lead to
 * OnDisconnect, which clears the characteristics and IsConnected, or to OnConnect, which restores
 * the manager's ReadData flag saved when the link was lost. Send picks a characteristic by UUID
 * string, and IsSendValid first checks the adapter, the link and the needed service.
 */
using System;
using System.Threading.Tasks;
using CoreBluetooth.Handlers;
using CoreBluetooth.Interfaces;
using Core.Extensions;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace CoreBluetooth.Bluetooth
{
  public class Ble
  {
    #region STRINGS

    private const string TAG = "[BLE]";

    #endregion
    #region FIELDS
    /// <summary>
    /// Set to true when Bluetooth turns off or the link is lost; OnConnect restores the saved
    /// ReadData flag only while this is true.
    /// </summary>
    private bool isDisconnected;
    private bool readDataState;
    /// <summary>
    /// Write attempts left in Send_CReadWrite. It starts at 2, drops by one on each failed write
    /// and goes back to 2 on success or on giving up. For example, a first failure leaves 1 and
    /// retries, a second leaves 0 and returns false, so a send makes at most two writes.
    /// </summary>
    private int _errorRetry = 2;
    /// <summary>
    /// Static, so it is shared by every instance; each Connect disposes the previous watchdog
    /// before starting its own.
    /// </summary>
    private static System.Threading.Timer _connect_timer;
    #endregion
    #region PROPERTIES

    public bool IsConnected { get; private set; }

    /// <summary>
    /// True only when both app characteristics were found. IsSendValid requires it for app writes,
    /// and SetMode requires it before sending AppMode.
    /// </summary>
    public bool HasAppService => C_ReadWrite != null && C_Control != null;

    public bool HasOTAService => C_OTA_Data != null && C_OTA_Control != null;

    public IDevice Device { get; private set; }

    public ICharacteristic C_DevInfo { get; private set; }

    public ICharacteristic C_ReadWrite { get; private set; }

    public ICharacteristic C_Control { get; private set; }

    public ICharacteristic C_OTA_Data { get; private set; }

    public ICharacteristic C_OTA_Control { get; private set; }

    public IManager Manager { get; private set; }

    public IConnexion Listener => Manager.Listener;

    public IBluetoothLE IBle { get; } = CrossBluetoothLE.Current;

    public IAdapter Adapter { get; } = CrossBluetoothLE.Current.Adapter;
    #endregion

    /// <summary>
    /// Subscribes to the shared adapter's events; the finalizer below removes the same four
    /// handlers.
    /// </summary>
    public Ble(IManager manager)
    {
      Manager = manager;
      IBle.StateChanged += OnStateChanged;
      Adapter.DeviceDisconnected += OnDeviceDisconnected;
      Adapter.DeviceConnectionLost += OnDeviceConnectionLost;
      Adapter.DeviceConnected += OnDeviceConnected;
    }

    private void OnStateChanged(object sender, BluetoothStateChangedArgs e)
    {
      Listener?.Debug($"{TAG} OnStateChanged");
      Listener?.Debug($"{TAG} The bluetooth state changed to {e.NewState}");

      switch (e.NewState)
      {
        case BluetoothState.Off:

          isDisconnected = true;
          // Saves whether data reading was on, so OnConnect can restore it after a reconnect. Once
          // the link is down (the other handler ran first), ReadData is already false: not saved.
          if (IsConnected)
            readDataState = Manager.LastCmd.ReadData;

          OnDisconnect();
          Listener?.Disconnected();

          break;
      }
    }

    private void OnDeviceDisconnected(object sender, DeviceEventArgs e)
    {
      Listener?.Debug($"{TAG} OnDeviceDisconnected");

      // Events for a device with another name are ignored. Before Connect has set Device, every
      // disconnect event is handled.
      if (this.Device != null)
        if (e.Device.Name != this.Device.Name)
          return;

      OnDisconnect();
    }

    private void OnDeviceConnectionLost(object sender, DeviceErrorEventArgs e)
    {
      Listener?.Debug($"{TAG} OnDeviceConnectionLost");

      if (this.Device != null)
        if (e.Device.Name != this.Device.Name)
          return;

      isDisconnected = true;
      if (IsConnected)
        readDataState = Manager.LastCmd.ReadData;

      OnDisconnect();
      Listener?.Disconnected();
    }

    private void OnDeviceConnected(object sender, DeviceEventArgs e)
    {
      Listener?.Debug($"{TAG} OnDeviceConnected");

      // Uses reference equality, not the Name match the disconnect handlers use, so only the
      // device object that Connect stored gets through.
      if (e.Device != this.Device)
        return;

      OnConnect();
    }
    ~Ble()
    {
      IBle.StateChanged -= OnStateChanged;
      Adapter.DeviceDisconnected -= OnDeviceDisconnected;
      Adapter.DeviceConnectionLost -= OnDeviceConnectionLost;
      Adapter.DeviceConnected -= OnDeviceConnected;
    }

    /// <summary>
    /// Does nothing unless a loss was recorded first, so a first connect leaves ReadData as it is.
    /// </summary>
    private void OnConnect()
    {
      Listener?.Debug($"{TAG} OnConnect");
  
      if (!isDisconnected)
        return;
      
      Manager.LastCmd.ReadData = readDataState;
    }

    private void OnDisconnect()
    {
      Listener?.Debug($"{TAG} OnDisconnect");
      
      // ReadData is cleared here. This is why both loss handlers copy it into readDataState before
      // calling this method.
      Manager.LastCmd.ReadData = false;
      
      // Removes the handler before the characteristic is dropped, so a stale characteristic can no
      // longer forward values to the manager.
      if (C_ReadWrite != null)
        C_ReadWrite.ValueUpdated -= this.Characteristic_ValueUpdated;

      IsConnected = false;

      C_DevInfo = null;
      C_ReadWrite = null;
      C_Control = null;
      C_OTA_Data = null;
      C_OTA_Control = null;
    }

    /// <summary>
    /// Clears local state first and always reports Disconnected in finally. The adapter is asked to
    /// disconnect only when Bluetooth is on and the device is still connected. If Device is null,
    /// reading its State throws and the result is false.
    /// </summary>
    public async Task<bool> Disconnect()
    {
      try
      {
        Listener?.Debug($"{TAG} Disconnect");

        OnDisconnect();

        if (IBle.State != BluetoothState.Off)
          if (this.Device.State is DeviceState.Connected)
            await UI.Run(async () => {
              await this.Adapter.DisconnectDeviceAsync(this.Device);
              return true;
            });

        return true;
      }
      catch
      {
        return false;
      }
      finally
      {
        Listener?.Disconnected();
      }
    }

    /// <summary>
    /// Returns at once with a task that a TaskCompletionSource completes later. It gives false when
    /// Bluetooth is off, after three failed attempts, on any exception or on watchdog timeout. It
    /// gives IsConnected once GetCharacteristics has finished.
    /// </summary>
    public Task<bool> Connect(Guid guid)
    {
      Listener?.Debug($"{TAG} Connect");
      
      TaskCompletionSource<bool> taskCompletionSource = new TaskCompletionSource<bool>();
      
     System.Threading.ThreadPool.QueueUserWorkItem(async state => {
        try
        {
          if (IBle.State == BluetoothState.Off)
          {
            taskCompletionSource.TrySetResult(false);
            return;
          }

          _connect_timer?.Dispose();
          System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource();
          System.Threading.CancellationToken token = cts.Token;
          // Watchdog: after 15000 ms with no fully set-up link it cancels cts, which stops the
          // connect and runs the callback below.
          _connect_timer = new System.Threading.Timer(timerState =>
          {
            _connect_timer?.Dispose();
            _connect_timer = null;

            if (IsConnected)
              return;

            cts.Cancel();

          }, null, 15000, 0);

          // Fires when the watchdog cancels cts: reports Disconnected and resolves false.
          // TrySetResult lets it race the connect path safely, since only the first result counts.
          token.Register(async () => 
          {
            this.Listener?.Debug($"[BLE] Disconnected");
            await Disconnect();
            taskCompletionSource.TrySetResult(false);
          });

          this.Listener?.Debug($"[BLE] Connecting(GUID)");
          
          // Tries at most three times: the pre-decrement makes i 2, 1 and 0 for the attempts, and
          // the fourth pass reaches -1 and gives up.
          int i = 3;
          do
          {
            if (--i < 0) { taskCompletionSource.TrySetResult(false); return; }

            // The watchdog's token is passed in, so a cancel also stops an attempt that is still
            // running.
            this.Device = await UI.Run(async () => await this.Adapter.ConnectToKnownDeviceAsync(guid, new ConnectParameters(), token));
          }
          while (this.Device == null || this.Device.State != DeviceState.Connected);

          // Asks for a 500-byte MTU; the size the device grants is not used afterward.
          int mtu = await this.Device.RequestMtuAsync(500);

          await UI.Run(async () =>
          {
            await GetCharacteristics();
            return true;
          });

          taskCompletionSource.TrySetResult(this.IsConnected);
        }
        catch (Exception)
        {
          taskCompletionSource.TrySetResult(false);
          return;
        }
      });

      return taskCompletionSource.Task;
    }

    /// <summary>
    /// Drops any earlier subscription first, so a repeated call does not register the handler
    /// twice. A missing service leaves its characteristics null, and the method still goes on to
    /// mark the link connected.
    /// </summary>
    public async Task GetCharacteristics()
    {
      Listener?.Debug($"{TAG} GetCharacteristics");

      if (C_ReadWrite != null)
        C_ReadWrite.ValueUpdated -= this.Characteristic_ValueUpdated;

      if (await this.Device.GetServiceAsync(Guid.Parse(UUIDS.DevInfo.DevInfo_Service)) is IService service)
      {
        C_DevInfo = await service?.GetCharacteristicAsync(Guid.Parse(UUIDS.DevInfo.DevInfo_Version));
      }

      var service_primair = (await this.Device.GetServiceAsync(Guid.Parse(UUIDS.Service)));

      if (service_primair != null)
      {
        C_ReadWrite = await service_primair.GetCharacteristicAsync(Guid.Parse(UUIDS.CReadWrite));

        C_Control = await service_primair.GetCharacteristicAsync(Guid.Parse(UUIDS.CControl));
      }

      var OTA_service = await this.Device.GetServiceAsync(Guid.Parse(UUIDS.BLE.OTA_Service));

      if (OTA_service != null)
      {
        C_OTA_Data = await OTA_service.GetCharacteristicAsync(Guid.Parse(UUIDS.BLE.C_OTA_Data));

        C_OTA_Control = await OTA_service.GetCharacteristicAsync(Guid.Parse(UUIDS.BLE.C_OTA_Control));
      }


      if (C_DevInfo != null && C_DevInfo.CanRead)
      {
        // Reads the version bytes as ASCII and removes the first two characters. A value shorter
        // than two characters throws here, and during Connect that makes the result false.
        Manager.BleVersion = (await C_DevInfo.ReadAsync()).ToStrAscii().Remove(0, 2);
      }
      else
      {
        Manager.BleVersion = "N/A";
      }

      if (C_ReadWrite != null)
      {
        C_ReadWrite.ValueUpdated += this.Characteristic_ValueUpdated;
        await C_ReadWrite.StartUpdatesAsync();
      }

      // Must be set before SetMode, because Send goes through IsSendValid, which rejects writes
      // while IsConnected is false.
      IsConnected = true;

      await this.SetMode();

      await this.Manager.GetData();

      this.Listener?.Connected("fw");
    }

    /// <summary>
    /// Only the Normal type switches the device to app mode through the control characteristic;
    /// other types send nothing.
    /// </summary>
    private async Task SetMode()
    {
      Listener?.Debug($"{TAG} SetMode");

      switch (this.Manager.CurrentType)
      {
        case CoreBluetooth.Type.Normal:

          if (this.HasAppService)
            if (!await Send(UUIDS.CControl, Const.Control.AppMode))
              Manager.Listener?.Debug($"{TAG} ERR AppMode CControl #");

          break;
        
      }

    }

    private void Characteristic_ValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
    {
      Manager.Characteristic_ValueUpdated(e.Characteristic.Uuid, e.Characteristic.Value);
    }

    /// <summary>
    /// Shared write path for the read/write characteristic, with the retry counter above. A failed
    /// write calls this method again, so retries go through the same validity and busy checks.
    /// </summary>
    private async Task<bool> Send_CReadWrite(byte[] bytes)
    {
      if (bytes == null)
        return false;

      try
      {
        if (!this.IsSendValid())
          return false;

        // If the last command is still busy, this waits 90 ms once and then writes anyway; it does
        // not wait again.
        if (Manager.LastCmd.IsBusy())    //Wait last command complete
        {
          Listener?.Error("BUSY");
          await Task.Delay(90);
        }

        if (this.C_ReadWrite.CanWrite == false)
          Listener?.Debug($"{TAG} ERR CanWrite(C_ReadWrite) ");

        if (!await UI.Run(async () => await this.C_ReadWrite?.WriteAsync(bytes)))
        {
          Listener?.Debug($"{TAG} ERR(C_ReadWrite)  {bytes.ToStr()} ");
          _errorRetry--;

          if (_errorRetry > 0)
            return await Send_CReadWrite(bytes);

          _errorRetry = 2;
          return false;
        }
        else
        {
          _errorRetry = 2;
          return true;
        }
      }
      catch (Exception ex)
      {
        Listener?.Debug($"{TAG} ERR Exception:{ex} (C_ReadWrite) ");
        return false;
      }
    }

    /// <summary>
    /// Chooses the target by comparing the UUID string with the known constants; any other string
    /// returns false without a write. Read/write sends are stored in LastCmd before they are
    /// written, and any exception gives false.
    /// </summary>
    public async Task<bool> Send(string uuid, byte[] value)
    {
      if (value == null)
        return false;

      try
      {
        switch (uuid)
        {
          case UUIDS.CReadWrite:

            Listener?.Debug($"{TAG} -> {value.ToStr()} # CReadWrite");
            {
              Manager.LastCmd.Bytes = value;

              return await Send_CReadWrite(value);
            }

          case UUIDS.CControl:

            Listener?.Debug($"{TAG} -> {value.ToStr()} # CControl");

            if (!this.IsSendValid())
              return false;

            if (!this.C_Control.CanWrite)
              Listener?.Debug($"{TAG} ERR CanWrite(C_Control) ");

            bool is_control_written = await this.C_Control.WriteAsync(value);

            if (!is_control_written)
              Listener?.Debug($"{TAG} ERR(C_Control)  {value.ToStr()} ");

            return is_control_written;

          case UUIDS.BLE.C_OTA_Data:

            Listener?.Debug($"{TAG} -> {value.ToStr()} # C_OTA_Data");

            if (!this.IsSendValid(false))
              return false;

            if (!this.C_OTA_Data.CanWrite)
              Listener?.Debug($"{TAG} ERR CanWrite(C_OTA_Data) ");

            bool is_data_written = await UI.Run(async () => await this.C_OTA_Data.WriteAsync(value));

            if (!is_data_written)
              Listener?.Debug($"{TAG} ERR(C_OTA_Data)  {value.ToStr()} ");

            return is_data_written;

          case UUIDS.BLE.C_OTA_Control:

            Listener?.Debug($"{TAG} -> {value.ToStr()} # C_OTA_Control");

            if (!this.IsSendValid(false))
              return false;

            if (!this.C_OTA_Control.CanWrite)
              Listener?.Debug($"{TAG} ERR CanWrite(C_OTA_Control) ");

            bool is_ota_control_written = await UI.Run(async () => await this.C_OTA_Control.WriteAsync(value));

            if (!is_ota_control_written)
              Listener?.Debug($"{TAG} ERR(C_OTA_Control)  {value.ToStr()} ");

            return is_ota_control_written;

          default:
            return false;
        }
      }
      catch (Exception ex)
      {
        Listener?.Debug($"{TAG} ERR Exception:{ex} (Send) ");
        return false;
      }
    }

    /// <summary>
    /// The flag chooses which pair must exist: true needs the app characteristics, false needs the
    /// OTA ones. Bluetooth being on and IsConnected are checked in both cases.
    /// </summary>
    private bool IsSendValid(bool true_for_app__false_for_ota = true)
    {
      if (!IBle.IsOn)
      {
        Listener?.Debug($"{TAG} Bluetooth is off #");
        return false;
      }

      if (!IsConnected)
      {
        Listener?.Debug($"{TAG} Connexion not started #");
        return false;
      }

      if (true_for_app__false_for_ota && !HasAppService)
      {
        Listener?.Debug($"{TAG} Connexion not in AppMode(OTA) #");
        return false;
      }

      if (!true_for_app__false_for_ota && !HasOTAService)
      {
        Listener?.Debug($"{TAG} OTA not avaible #");
        return false;
      }

      return true;
    }

  }
}
