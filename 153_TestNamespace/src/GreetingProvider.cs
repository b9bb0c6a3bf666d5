/*
 * Returns "Hello" asynchronously from a delegate run through the default task factory.
 */
using System;
using System.Threading.Tasks;

namespace TestNamespace {
    internal class GreetingProvider {
        public async Task<string> GetValue() {
            // The continuation may resume without the caller's synchronization context.
            var data = await Task.Factory.StartNew(() => {
                return "Hello";
            }).ConfigureAwait(false);

            return data;
        }
    }
}
