/*
 * Checks LinkageManager's product class linkage. Widgets registered with the singleton carry a
 * page hash, a container hash and a group name. A notification from one widget sets the product
 * class on the others that share both its page and its group. Each run uses a fresh GUID group
 * name, and the finally block unregisters every widget because the manager instance outlives the
 * test.
 */
using Flight.Base;
using Privotec.Interface;
using Privotec.Sdk;
using Xunit;

namespace Tests.Sdk
{
    public class LinkageTests
    {
        private class ProductClassWidget : IProductClassLinkage
        {
            public ProductClassWidget(int page, int container, string group)
            {
                ProductLinkageParam = new ProductClassLinkageParam { DiyPageHashCode = page, DiyContainerHashCode = container, DiyGroupName = group };
            }

            public ProductClassLinkageParam ProductLinkageParam { get; }

            /// <summary>
            /// Stays null until the manager calls either setter, which is how the asserts tell
            /// which widgets were reached.
            /// </summary>
            public ProductClass? Received { get; private set; }

            public void SetProductClass(ProductClass productClass) => Received = productClass;

            public void SetContainerProductClass(ProductClass productClass) => Received = productClass;
        }

        [Fact]
        public void AProductClassChangeReachesTheOtherWidgetsOfItsGroupOnItsPageOnly()
        {
            var group = "linkage-" + Guid.NewGuid().ToString("N");
            var sender = new ProductClassWidget(1, 10, group);
            var sameGroup = new ProductClassWidget(1, 11, group);
            var otherPage = new ProductClassWidget(2, 12, group);
            var otherGroup = new ProductClassWidget(1, 13, group + "x");
            var manager = LinkageManager.GetInstance();
            foreach (var widget in new[] { sender, sameGroup, otherPage, otherGroup })
            {
                manager.AddProductClassLinkWidget(widget);
            }
            try
            {
                sender.ProductLinkageParam.ProductClass = ProductClass.Options;
                manager.NotifyProductClassLinkage(sender.ProductLinkageParam);

                Assert.Equal(ProductClass.Options, sameGroup.Received);
                // The sender itself is skipped, as are a widget on another page and one whose
                // group name differs only by a suffix.
                Assert.Null(sender.Received);
                Assert.Null(otherPage.Received);
                Assert.Null(otherGroup.Received);
            }
            finally
            {
                foreach (var widget in new[] { sender, sameGroup, otherPage, otherGroup })
                {
                    manager.RemoveProductClassLinkWidget(widget);
                }
            }
        }
    }
}
