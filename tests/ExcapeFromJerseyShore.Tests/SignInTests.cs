/*
 * Checks that signing player one out and back in through the guide key swaps avatars correctly.
 * After the first press the slot is empty and player one holds a fresh valid avatar. After the
 * second press the same gamer object is back, its avatar is on player one again, and player two's
 * avatar is unchanged.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace ExcapeFromJerseyShore.Tests
{
    public class SignInTests
    {
        readonly GameFixture game = GameFixture.Instance;

        [Fact]
        public void SigningOutGivesPlayerOneARandomAvatarAndSigningInTheGamers()
        {
            game.ToMainMenu();
            SignedInGamer gamer = game.Run(() => Gamer.SignedInGamers[PlayerIndex.One]);
            AvatarDescription before = game.Run(() => _3DGameManager.Player1.Gamer.Discription);

            game.PressGuideKey(Keys.M);
            game.Run(() =>
            {
                Assert.Null(Gamer.SignedInGamers[PlayerIndex.One]);
                AvatarDescription random = _3DGameManager.Player1.Gamer.Discription;
                Assert.True(random.IsValid);
                // NotSame compares references, so this passes only if a new description object was
                // assigned, whatever its contents.
                Assert.NotSame(before, random);
                Assert.NotSame(gamer.Avatar, random);
            });

            // Captured while signed out, so the last assertion shows that signing back in leaves
            // player two's avatar object untouched.
            AvatarDescription second = game.Run(() => _3DGameManager.Player2.Gamer.Discription);
            game.PressGuideKey(Keys.M);
            game.Run(() =>
            {
                Assert.Same(gamer, Gamer.SignedInGamers[PlayerIndex.One]);
                Assert.Same(gamer.Avatar, _3DGameManager.Player1.Gamer.Discription);
                Assert.Same(second, _3DGameManager.Player2.Gamer.Discription);
            });
        }
    }
}
