/*
 * Round-trips the packet format of ApiEvent and ApiEventParser. One test writes values of seven
 * types and expects them back in the same order. The other expects FromPacket, given a buffer and
 * an offset, to decode a frame only once all of its bytes have arrived.
 */
using System;
using System.Linq;
using Assets.Scripts.API;
using Assets.Scripts.API.Enums;
using Assets.Scripts.API.ServerData;
using Xunit;

namespace KyVuong.Tests
{
    public class ApiProtocolTests
    {
        [Fact]
        public void WrittenPacketReadsBack()
        {
            // DateTime equality compares ticks and ignores Kind, so the check below needs the 123
            // ms to survive the round trip but not the Local kind.
            var date = new DateTime(2026, 12, 10, 16, 30, 5, 123, DateTimeKind.Local);
            var sent = new ApiEvent(ApiEventTypes.LOGIN, 0, new object[] { 123456, (short)-2, 9876543210L, true, GameIds.CoUp, "Kỳ Vương – cờ tướng", date });

            var received = ApiEvent.FromPacket(sent.Packet);
            Assert.Equal(ApiEventTypes.LOGIN, received.Type);
            Assert.Equal(sent.Packet.Length, received.TotalLength);

            var p = new ApiEventParser(received);
            Assert.Equal(123456, p.Read<int>());
            Assert.Equal((short)-2, p.Read<short>());
            Assert.Equal(9876543210L, p.Read<long>());
            Assert.True(p.Read<bool>());
            Assert.Equal(GameIds.CoUp, p.Read<GameIds>());
            Assert.Equal("Kỳ Vương – cờ tướng", p.Read<string>());
            Assert.Equal(date, p.Read<DateTime>());

            var resume = p.Parse<LoginData.LoginResumeData>(m => m.TableID = p.Read<int>());
            Assert.Null(resume);
        }

        [Fact]
        public void FrameSplitAcrossReadsIsTakenWhenComplete()
        {
            var first = new ApiEvent(ApiEventTypes.PING).Packet;
            var second = new ApiEvent(ApiEventTypes.TABLE_CHAT_RETURN, 0, new object[] { (byte)1, "Chào bạn" }).Packet;
            var head = first.Concat(second.Take(5)).ToArray();

            var e1 = ApiEvent.FromPacket(head, 0);
            Assert.Equal(ApiEventTypes.PING, e1.Type);
            // Just past the PING frame only the first 5 bytes of the chat frame are present, and
            // FromPacket is expected to give null instead of a partial event.
            Assert.Null(ApiEvent.FromPacket(head, e1.TotalLength));

            var e2 = ApiEvent.FromPacket(first.Concat(second).ToArray(), e1.TotalLength);
            var p = new ApiEventParser(e2);
            Assert.Equal(ApiEventTypes.TABLE_CHAT_RETURN, e2.Type);
            Assert.Equal((byte)1, p.Read<byte>());
            Assert.Equal("Chào bạn", p.Read<string>());
        }
    }
}
