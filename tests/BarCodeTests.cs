using RenviRo.Tools;
using Xunit;

namespace Tests
{
    public class BarCodeTests
    {
        [Theory]
        [InlineData("690123456789", "2")]
        [InlineData("9638507", "4")]
        public void EanCheckDigit(string code, string check)
        {
            Assert.Equal(check, GetBarCodeCheckBitHelper.GetCheckBit(code));
        }
    }
}
