/*
 * Pushes its localizable text elements as string pairs to a collector.
 */
using System;

namespace FrameworkNs.UINs
{
    public interface ICollectLocalizationTextElement
    {
        void CollectTextElement(Action<string, string> pushTextElement);
    }
}
