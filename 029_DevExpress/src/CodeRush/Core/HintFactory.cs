/*
 * Holds an optional custom delegate for creating message hints and falls back to creating a plain
 * MessageHint when none is set.
 */
using System;

namespace DevExpress.CodeRush.Core {
    public class HintFactory {
        ProduceHintHandler _Producer;
        public HintFactory() {
            // does nothing
        }
        protected MessageHintBase DefaultProducer() {
            return new MessageHint();
        }
        public void UseDefaultProducer() {
            _Producer = null;
        }
        public void SetCustomProducer(ProduceHintHandler producer) {
            if (producer == null)
                throw new ArgumentNullException("producer");
            _Producer = producer;
        }
        public MessageHintBase ProduceHint() {
            return Producer();
        }
        /// <summary>
        /// The method group converts to a delegate on each read, so clearing the custom producer
        /// restores the default at once.
        /// </summary>
        protected ProduceHintHandler Producer {
            get {
                if (_Producer == null)
                    return DefaultProducer;
                return _Producer;
            }
        }
    }
}
