using System.Windows.Input;
using Flight.Product;
using Xunit;

namespace Tests.FlightProduct
{
    /// <summary>
    /// The keyboard order's hot-key match: modifiers must equal the wanted set exactly, and a key
    /// answers only when it is one of the keys given.
    /// </summary>
    public class KeyboardExtensionTests
    {
        [Fact]
        public void ModifiersMatchExactlyWhateverTheOrderOfTheWantedKeys()
        {
            var held = ModifierKeys.Control | ModifierKeys.Shift;

            Assert.True(held.IsEqual(ModifierKeys.Shift, ModifierKeys.Control));
            Assert.False(held.IsEqual(ModifierKeys.Control));
            Assert.True(ModifierKeys.None.IsEqual());
        }

        [Fact]
        public void KeyIsOneOfOnlyTheKeysGivenAndNoneWhenTheListIsEmpty()
        {
            Assert.True(Key.F2.IsOneOf(Key.F1, Key.F2));
            Assert.False(Key.F3.IsOneOf(Key.F1, Key.F2));
            Assert.False(Key.F1.IsOneOf());
        }
    }
}
