using Xunit;

namespace ExcapeFromJerseyShore.Tests
{
    public class MainMenuTests
    {
        readonly GameFixture game = GameFixture.Instance;
    }
}
