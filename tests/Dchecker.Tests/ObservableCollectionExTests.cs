using System.Collections.Generic;
using System.Collections.Specialized;
using Dchecker.Views;
using Xunit;

namespace Dchecker.Tests
{
    public class ObservableCollectionExTests
    {
        [Fact]
        public void ChangesInABatchRaiseOneResetWhenItEnds()
        {
            var c = new ObservableCollectionEx<int> { 1, 2, 3 };
            var raised = new List<NotifyCollectionChangedAction>();
            c.CollectionChanged += (s, e) => raised.Add(e.Action);

            using (var t = c.DelayNotifications())
            {
                t.RemoveAt(0);
                t.Insert(0, 9);
                t.Add(4);
                Assert.Empty(raised);
            }
            Assert.Equal(new[] { NotifyCollectionChangedAction.Reset }, raised.ToArray());
            Assert.Equal(new[] { 9, 2, 3, 4 }, c);

            // A batch without a change raises nothing; after a batch each change is raised again.
            using (c.DelayNotifications()) { }
            c.Add(5);
            Assert.Equal(new[] { NotifyCollectionChangedAction.Reset, NotifyCollectionChangedAction.Add }, raised.ToArray());
        }
    }
}
