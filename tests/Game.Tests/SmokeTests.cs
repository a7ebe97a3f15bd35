using Xunit;

namespace Game.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void EngineVectorMathIsReal()
        {
            var v = new UnityEngine.Vector3(3f, 4f, 0f);
            Assert.Equal(5f, v.magnitude, 3);
        }
    }
}
