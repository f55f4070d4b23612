/*
 * Keeps the user's trucks in a cached singleton, TrucksData, and syncs it with the app service.
 * AddTruck and RemoveTruck call the service on a thread-pool thread. On success they reload the
 * whole list through GetTruckList. On failure with tryOffline set, they apply the change locally
 * and queue it in AddList or RemoveList. Update later replays those queues with tryOffline false.
 * Every change is persisted by TrucksData.Save, which stamps the current login e-mail so that
 * CheckUser can drop a list saved under another account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Ralrarex.Core.Extensions;
using Core.Dto;
using Core.Extensions;
using Core.Model;
using Core.Services;
using Core.Storage;
using Newtonsoft.Json;
using Splat;

namespace Core.ViewModels {
    public class TruckViewModel : BaseViewModel {

        private readonly IAppService _service = Locator.Current.GetService<IAppService>();
        /// <summary>
        /// This points at the shared singleton, so every instance and the static SelectedTruck see
        /// the same lists.
        /// </summary>
        public TrucksData Data { get; private set; } = TrucksData.Instance;

        private const string DEVICE = "device";

        public static TruckModel SelectedTruck {
            get => TrucksData.Instance.SelectedTruck;
            set => TrucksData.Instance.SelectedTruck = value;
        }

        public override void Update() {
            base.Update();

            // Sync trucks
            ThreadPool.QueueUserWorkItem(async (_) => {
                // Each queue is replayed from its head. An entry is removed only after its call
                // returns true, so the first failure stops the loop and leaves that entry and the
                // rest for the next Update.
                while (Data.AddList.Count > 0) {
                    var truck = Data.AddList[0];
                    var resp = await AddTruck(truck, false);
                    if (!resp) break;
                    Data.AddList.RemoveAt(0);
                }
                while (Data.RemoveList.Count > 0) {
                    var truck = Data.RemoveList[0];
                    // Index -1 makes RemoveTruck delete by the queued truck's Code, because that
                    // truck was already taken out of Trucks when it was queued.
                    var resp = await RemoveTruck(-1, false, truck.Code);
                    if (!resp) break;
                    Data.RemoveList.RemoveAt(0);
                }

                Data.Save();
            });
        }

        public async Task GetTruckList() {
            // Both CommandWrapper callbacks are empty, so errors are handled here. A null reply
            // returns quietly, an invalid one goes to OnError, and in both cases Trucks stays as
            // it was.
            var resp = await _service.GetTruckList().CommandWrapper(_ => { }, _ => { }).ToTask();
            if (resp == null || !resp.IsValid) {
                if (resp != null)
                    OnError(resp.AppException);
                return;
            }

            Data.Trucks = resp.data.Map<List<TruckModel>>();
            Data.Save();
        }

        /// <summary>
        /// Resolves true when the server accepts the truck or it is queued offline. It resolves
        /// false only when the call fails and tryOffline is false.
        /// </summary>
        public Task<bool> AddTruck(TruckModel model, bool tryOffline = true) {
            var taskCompletionSource = new TaskCompletionSource<bool>();

            ThreadPool.QueueUserWorkItem((a) => {
                var reqBody = model.Map<TruckDto>();

                IDisposable subscription = null;
                subscription = _service.AddTruck(reqBody).CommandWrapper(ex => {
                    subscription?.Dispose();
                    Offline();
                }, _ => { }).Subscribe(async rsp => {
                    subscription?.Dispose();
                    // A null reply is treated as success here. Only a non-null reply that is not
                    // valid takes the offline path.
                    if (rsp != null && !rsp.IsValid) {
                        Offline();
                        return;
                    }

                    // The task completes after the reload, so callers see the server's Trucks
                    // afterwards.
                    await GetTruckList();

                    taskCompletionSource.TrySetResult(true);
                });
            });

            void Offline() {
                if (!tryOffline) {
                    taskCompletionSource.TrySetResult(false);
                    return;
                }

                // The truck appears in Trucks at once and waits in AddList for Update to send it.
                Data.AddList.Add(model);
                Data.Trucks.Add(model);
                Data.Save();
                taskCompletionSource.TrySetResult(true);
            }

            return taskCompletionSource.Task;
        }

        /// <summary>
        /// index picks a truck from Trucks, and -1 means delete by code_aux instead. Input such as
        /// index 3 with 3 trucks, index -2, or -1 without a code returns true at once and makes no
        /// call.
        /// </summary>
        public Task<bool> RemoveTruck(int index, bool tryOffline = true, string code_aux = null) {
            if (Data == null || Data.Trucks.Count <= index || index < -1 || (index == -1 && code_aux == null))
                return Task.FromResult(true);

            var taskCompletionSource = new TaskCompletionSource<bool>();

            ThreadPool.QueueUserWorkItem((a) => {
                var code = index != -1 ? Data.Trucks[index].Code : code_aux;
                var reqBody = new DeleteTruckDto {code = code};
                IDisposable subscription = null;
                subscription = _service.DeleteTruck(reqBody).CommandWrapper(ex => {
                    subscription?.Dispose();
                    Offline();
                }, _ => { }).Subscribe(async rsp => {
                    subscription?.Dispose();
                    if (rsp != null && !rsp.IsValid) {
                        Offline();
                        return;
                    }

                    await GetTruckList();
                    // Clearing the selection makes the SelectedTruck getter fall back to the first
                    // remaining truck on its next read.
                    Data.ResetSelectedTruck();

                    taskCompletionSource.TrySetResult(true);
                });
            });

            void Offline() {
                if (!tryOffline) {
                    taskCompletionSource.TrySetResult(false);
                    return;
                }

                // The truck is queued in RemoveList so that Update can later send its Code.
                Data.RemoveList.Add(Data.Trucks[index]);
                Data.Trucks.RemoveAt(index);
                Data.ResetSelectedTruck();
                Data.Save();
                taskCompletionSource.TrySetResult(true);
            }

            return taskCompletionSource.Task;
        }
        public TruckModel GetTruck(string name) {
            if (string.IsNullOrEmpty(name))
                return null;
            // Returns the first truck whose CoverName equals name, or null when none matches.
            return Data.Trucks.FirstOrDefault(item => item.CoverName == name);
        }

        public static void SetDevice(Device device) {
            Core.Storage.Storage.AddOrUpdate(DEVICE, device);
        }

        public static Device GetDevice() {
            return Core.Storage.Storage.Get<Device>(DEVICE);
        }

        public class TrucksData {
            private static TrucksData _instance;

            public IList<TruckModel> AddList { get; set; } = new List<TruckModel>();
            public IList<TruckModel> RemoveList { get; set; } = new List<TruckModel>();
            public IList<TruckModel> Trucks { get; set; } = new List<TruckModel>();

            private TrucksData() {
            }

            /// <summary>
            /// Created lazily: it is loaded from Cache first, or built empty if nothing was cached.
            /// Later reads return the same object.
            /// </summary>
            public static TrucksData Instance {
                get {
                    if (_instance == null)
                        _instance = Cache<TrucksData>.LoadFromCache();
                    if (_instance == null)
                        _instance = new TrucksData();
                    return _instance;
                }
            }

            //User
            public string LoginEmail { get; set; }

            // Camión seleccionado
            public TruckModel _selectedTruck { get; set; }

            /// <summary>
            /// With trucks present and nothing selected, the getter selects the first truck and
            /// saves it. With no trucks it returns null and leaves _selectedTruck as it is.
            /// </summary>
            public TruckModel SelectedTruck {
                get {
                    if (Trucks.Count == 0)
                        return null;

                    if (_selectedTruck == null) {
                        _selectedTruck = Trucks[0];
                        Save();
                    }

                    return _selectedTruck;
                }
                set {
                    _selectedTruck = value;
                    Save();
                }
            }

            /// <summary>
            /// This does not save, so the cleared selection persists only once something calls
            /// Save.
            /// </summary>
            public void ResetSelectedTruck() {
                _selectedTruck = null;
            }

            public void Save() {
                LoginEmail = Core.Storage.Settings.Login.Email;
                Cache<TrucksData>.WriteToCache(this);
            }

            /// <summary>
            /// When the login e-mail differs from the stamped one, Trucks and the selection are
            /// cleared and saved, while AddList and RemoveList are kept.
            /// </summary>
            public void CheckUser() {
                if (Core.Storage.Settings.Login.Email == LoginEmail)
                    return;

                Trucks = new List<TruckModel>();
                ResetSelectedTruck();
                Save();
            }
        }

        public class Device {
            public Guid? Adr { get; set; }
            public string Name { get; set; }
        }
    }
}
