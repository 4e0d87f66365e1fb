/*
 * Drives the card wrapper against Pci7230Card, whose static ReadOutput and SetInput let the test
 * see what was written to card 0 and feed it inputs; input changes reach OnInputState while the
 * wrapper is open.
 */
using System.Collections.Generic;
using Elnenor.Utility;
using PCI7230Driver;
using Xunit;

namespace Elnenor.Native.Tests
{
    public class PCI7230Tests
    {
        [Fact]
        public void OpenCardWriteOutputsReadInputsAndHearInputChanges()
        {
            var heard = new List<ushort>();
            using (var pci = new PCI7230())
            {
                pci.OnInputState += state => heard.Add(state);
                Assert.True(pci.InitCard(0));

                pci.Output = 0x8001;
                Assert.Equal(0x8001, Pci7230Card.ReadOutput(0));

                // One input change gives exactly one OnInputState call with the new state.
                Pci7230Card.SetInput(0, 0x0005);
                Assert.Equal(0x0005, pci.Input);
                Assert.Equal(new ushort[] { 0x0005 }, heard);
            }

            // Disposed, the card is released: its changes reach nobody, and it can be opened again.
            Pci7230Card.SetInput(0, 0x0000);
            Assert.Single(heard);
            using (var again = new PCI7230())
                Assert.True(again.InitCard(0));
        }
    }
}
