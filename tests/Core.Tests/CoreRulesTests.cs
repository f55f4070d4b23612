/*
 * Checks rules of the app's core away from any screen: DTO-to-model maps, per-month action counts,
 * assistance centres grouped by city, the admin PIN, a one-subscriber observable, bootloader frame
 * CRCs and pump command text. The static constructor runs both bootstrappers once before any test,
 * and the map tests depend on what they set up. The PIN test works on the stored settings and
 * leaves the admin PIN as it found it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Core.Dto;
using Core.Extensions;
using Core.Model;
using CORE.Helpers;
using CORE.Storage;
using CORE.ViewModels;
using CoreBluetooth;
using CoreBluetooth.Handlers;
using Ralrarex.Core.Extensions;
using Xunit;

namespace Core.Tests
{
    public class CoreRulesTests
    {
        static CoreRulesTests()
        {
            // Both initializers run, one in the CORE namespace and one in Core; the maps used by
            // Map<T>() come from this start.
            CORE.AppBootstrapper.Initialize();
            Core.AppBootstrapper.Initialize();
        }

        [Fact]
        public void MapsRegisteredAtStartMapDtosToModels()
        {
            Assert.True(new LoginRequestDto { token = "t", user = new UserDto { sound = 1 } }.Map<LoginModel>().Sound);

            // A guid that does not parse maps to Guid.Empty rather than throwing.
            var trucks = new List<TruckDto> { new TruckDto { code = "CR-12345", name_number = "One", guid = "bad" } }.Map<List<TruckModel>>();
            Assert.Equal(Guid.Empty, Assert.Single(trucks).Device);
            Assert.Equal("One", trucks[0].Name);
            // Mapping the model back to a DTO fills cover_name with "Empty" here.
            Assert.Equal("Empty", trucks[0].Map<TruckDto>().cover_name);
        }

        [Fact]
        public void ActionsAreCountedPerMonthFromTheFirstActionToNow()
        {
            var now = DateTime.Now;
            var list = new List<ActionsDto>
            {
                new ActionsDto { code = "c", action = (int)ActionType.Uncover, date = now.FromDateTime() },
                new ActionsDto { code = "c", action = (int)ActionType.Uncover, date = now.FromDateTime() },
                new ActionsDto { code = "c", action = (int)ActionType.Cover, date = now.AddYears(-1).FromDateTime() },
            };

            var model = list.MapToActionsModel();

            // One Cover action a year ago and two Uncover actions now give exactly two year keys:
            // last year and this year.
            Assert.Equal(new[] { now.Year - 1, now.Year }, model.Years.Keys.OrderBy(y => y));
            Assert.Equal(2, model.Years[now.Year].TotalOpen);
            Assert.Equal(1, model.Years[now.Year - 1].Months[now.Month].TotalClose);
            // Last year's months begin at the first action's month. In January now.Month - 1 is 0,
            // which is no month key, so the check holds trivially then.
            Assert.DoesNotContain(now.Month - 1, model.Years[now.Year - 1].Months.Keys);
        }

        [Fact]
        public void AssistanceCentresAreGroupedByCityWithTheirPositionInAnyLanguage()
        {
            var before = CultureInfo.CurrentCulture;
            // it-IT uses a comma as decimal separator, so this proves "41.9;12.5" is parsed
            // independently of the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("it-IT");
            try
            {
                var model = new List<AssistanceCentersDto>
                {
                    new AssistanceCentersDto { title = "A", city = "Roma", position = "41.9;12.5" },
                    new AssistanceCentersDto { title = "B", city = "Milano", position = "45.46;9.19" },
                    new AssistanceCentersDto { title = "C", city = "Milano", position = "bad" },
                }.MapToAssistanceModel();

                // Cities come sorted by name after the first entry. The centre with position "bad"
                // keeps its place with a null Position.
                Assert.Equal(new[] { "Milano", "Roma" }, model.AssistanceCitys.Skip(1).Select(c => c.City));
                var milano = model.AssistanceCitys[1].AssistanceCenters;
                Assert.Equal(45.46, milano[0].Position.Latitude);
                Assert.Null(milano[1].Position);
            }
            finally
            {
                CultureInfo.CurrentCulture = before;
            }
        }

        [Fact]
        public async Task AWrongAdminPinIsRefusedAndTheAdminPinChangesOnlyFromTheRightOne()
        {
            var service = new CORE.Service();
            // The current PIN is saved so the last step can restore it for later tests.
            var pin = Settings.PinAdmin;

            Assert.False(await new UserManager().TryLogin("admin@b.it", "999999", false));
            Assert.Equal(LoginType.WrongPin, Settings.LoginType);

            // A wrong old PIN refuses the change; the right one then sets it, and setting it back
            // restores the start state.
            Assert.False(await service.ChangePinAdmin("999999", "123456"));
            Assert.True(await service.ChangePinAdmin(pin, "654321"));
            Assert.True(await service.LoginAdmin("654321"));
            Assert.True(await service.ChangePinAdmin("654321", pin));
        }

        [Fact]
        public void OneSubscriberAtATimeHoldsASingleSubscriptionAndARefusedOneEndsAtOnce()
        {
            var subscriptions = 0;
            // The source counts its subscriptions and completes only the first one at once.
            var single = CORE.Extensions.ObservableExtensions.SingleSubscription(System.Reactive.Linq.Observable.Create<int>(o =>
            {
                if (++subscriptions == 1) o.OnCompleted();
                return System.Reactive.Disposables.Disposable.Empty;
            }));

            // the first sequence ends and is then disposed: its slot is given back once
            single.Subscribe(_ => { }).Dispose();
            // This second subscriber holds the slot. The third one is refused without reaching the
            // source, so the count stays 2, and it is completed straight away.
            using (single.Subscribe(_ => { }))
            {
                var refusedEnded = false;
                single.Subscribe(_ => { }, () => refusedEnded = true);

                Assert.Equal(2, subscriptions);
                Assert.True(refusedEnded);
            }
        }

        [Fact]
        public void BootloaderFramesCarryACrcThatDetectsACorruptByte()
        {
            // Byte 0 is the start byte, byte 1 the packet type, and bytes 2 and 3 read as the
            // frame length less 6, so a 10-byte frame carries 4 there.
            var frame = Packet.Reset();
            Assert.Equal(Packet.StartByte, frame[0]);
            Assert.Equal(Packet.FramingPacketType.Command, frame[1]);
            Assert.Equal(frame.Length - 6, frame[2].ToNumber(frame[3]));
            Assert.True(frame.CheckCRC16());

            // Inverting every bit of one payload byte must make the CRC check fail.
            frame[6] ^= 0xFF;
            Assert.False(frame.CheckCRC16());
        }

        [Fact]
        public void PumpCommandsAreFormattedWithPaddedValues()
        {
            // The value is zero-padded to five digits (16 becomes 00016), with a leading '!' and a
            // trailing carriage return.
            Assert.Equal("!WI040#00016\r", Encoding.ASCII.GetString(Command.WI("040", 16)));
            Assert.Equal("!RI040\r", Encoding.ASCII.GetString(Command.RI("040")));
        }
    }
}
