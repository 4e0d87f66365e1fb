/*
 * Checks that services are found by the exact type they were registered under, through the
 * instance locator and the static ServiceLocator alike.
 */
using System;
using Elnenor.MAM.Services;
using Xunit;

namespace Elnenor.MAM.Tests
{
    public class ServiceLocatorTests
    {
        [Fact]
        public void ServicesAreFoundByTheirRegisteredTypeAndMissingOnesAreNull()
        {
            IServiceLocator locator = new MtsServiceLocator();
            // Clearing first keeps services from earlier tests out.
            ServiceLocator.ClearAll();
            // Created before registering, the provider still sees the service later.
            var provider = new Provider<IFormatProvider>();
            Assert.Null(provider.Value);

            var culture = System.Globalization.CultureInfo.InvariantCulture;
            locator.RegisterService<IFormatProvider>(culture);

            Assert.Same(culture, ServiceLocator.GetService<IFormatProvider>());
            Assert.Same(culture, provider.Value);
            Assert.Null(locator.GetService<System.Globalization.CultureInfo>());
            Assert.Throws<ArgumentException>(() => locator.RegisterService<IFormatProvider>(culture));

            ServiceLocator.ClearAll();
            Assert.Null(locator.GetService<IFormatProvider>());
        }
    }
}
