/*
 * Unit tests for three client library pieces: friend codes, promo codes, and protobuf encoding of
 * a client operation. The code tests encode a number, check the text's length and characters, and
 * decode the text back after changing its form. For the operation test, the request is serialized
 * to bytes, those bytes are placed in the operation's `data` field, and the whole operation is
 * serialized. Decoding then runs in the reverse order. The two private helpers wrap protobuf-net's
 * `Serializer` around a `MemoryStream`.
 */
using System;
using System.IO;
using ProtoBuf;
using TorlaNex.Authentication.Client.Models;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.Social.Models;
using Xunit;

namespace Norvelia.Tests
{
    public class LibraryTests
    {
        [Theory]
        [InlineData(0x00A0B0C0)]
        public void FriendCode_RoundTrips(int accountId)
        {
            // An 8-character code with no digits is expected for this id.
            string code = FriendCodes.Encode(accountId);

            Assert.Equal(8, code.Length);
            Assert.DoesNotContain(code, c => char.IsDigit(c));
            // Decoding the lower-cased code must give back the id, so decoding ignores letter
            // case.
            Assert.Equal(accountId, FriendCodes.Decode(code.ToLowerInvariant()));
        }

        [Fact]
        public void FriendCode_TooLong_IsRejected()
        {
            // A 10-character input is longer than the 8 a code holds, and the decoder reports it
            // as an overflow.
            Assert.Throws<OverflowException>(() => FriendCodes.Decode("GHJKMNPQRG"));
        }

        [Theory]
        [InlineData(0x0123456789ABCDEFL)]
        public void PromoCode_RoundTrips(long number)
        {
            string code = PromoCodes.Encode(number);

            Assert.Equal(19, code.Length);
            // Dashes are replaced with spaces before decoding, so either separator is accepted.
            Assert.Equal(number, PromoCodes.Decode(code.Replace("-", " ")));
        }

        [Fact]
        public void PromoCode_Empty_IsRejected()
        {
            // Input made only of separators has no digits to decode and is rejected with a format
            // error.
            Assert.Throws<FormatException>(() => PromoCodes.Decode("- -"));
        }

        [Fact]
        public void ClientOperation_WithAuthenticateRequest_SurvivesProtobufRoundTrip()
        {
            var request = new AuthenticateUserRequestModel
            {
                ApplicationGuid = Guid.NewGuid(),
                DeviceGuid = Guid.NewGuid(),
                Email = "player@example.org",
                Password = "secret",
                SocialProvider = SocialNetworkProviders.Steam,
            };
            var op = new ClientOperationItemModel
            {
                op = GameClientOps.AuthenticateUser,
                sequence = 42,
                priority = GameOpPriorities.Immediate,
                data = Serialize(request),
            };

            // The outer operation is decoded first, and its `data` bytes are then decoded as the
            // request, mirroring the two-step encoding above.
            ClientOperationItemModel copy = Deserialize<ClientOperationItemModel>(Serialize(op));
            AuthenticateUserRequestModel data = Deserialize<AuthenticateUserRequestModel>(copy.data);

            Assert.Equal(GameClientOps.AuthenticateUser, copy.op);
            Assert.Equal(42, copy.sequence);
            Assert.Equal(GameOpPriorities.Immediate, copy.priority);
            Assert.Equal(request.ApplicationGuid, data.ApplicationGuid);
            Assert.Equal(request.DeviceGuid, data.DeviceGuid);
            Assert.Equal("player@example.org", data.Email);
            Assert.Equal("secret", data.Password);
            Assert.Equal(SocialNetworkProviders.Steam, data.SocialProvider);
        }

        private static byte[] Serialize<T>(T value)
        {
            using (var ms = new MemoryStream())
            {
                Serializer.Serialize(ms, value);
                // `ToArray` copies the stream's written bytes, so the array remains usable after
                // the stream is disposed.
                return ms.ToArray();
            }
        }

        private static T Deserialize<T>(byte[] bytes)
        {
            using (var ms = new MemoryStream(bytes))
            {
                return Serializer.Deserialize<T>(ms);
            }
        }
    }
}
