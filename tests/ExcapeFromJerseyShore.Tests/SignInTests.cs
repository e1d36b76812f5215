using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace ExcapeFromJerseyShore.Tests
{
    public class SignInTests
    {
        readonly GameFixture game = GameFixture.Instance;

        [Fact]
        public void SigningOutGivesPlayerOneARandomAvatarAndSigningInTheGamers()
        {
            game.Run(() =>
            {
                SignedInGamer gamer = Gamer.SignedInGamers[PlayerIndex.One];
                AvatarDescription before = _3DGameManager.Player1.Gamer.Discription;
                Raise("SignedOut", new SignedOutEventArgs(gamer));
                AvatarDescription random = _3DGameManager.Player1.Gamer.Discription;
                Assert.True(random.IsValid);
                Assert.NotSame(before, random);
                Assert.NotSame(gamer.Avatar, random);

                AvatarDescription second = _3DGameManager.Player2.Gamer.Discription;
                Raise("SignedIn", new SignedInEventArgs(gamer));
                Assert.Same(gamer.Avatar, _3DGameManager.Player1.Gamer.Discription);
                Assert.Same(second, _3DGameManager.Player2.Gamer.Discription);
            });
        }

        /// <summary>Raises the stand-in's static event as the gamer services would.</summary>
        static void Raise(string name, EventArgs args)
        {
            ((Delegate)typeof(SignedInGamer).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).DynamicInvoke(null, args);
        }
    }
}
