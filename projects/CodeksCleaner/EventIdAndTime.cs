/*
 * Holds an integer event id together with its event time as one mutable value.
 */
using System;

namespace CodeksCleaner {
    internal struct EventIdAndTime {
        public int id;
        public DateTime eventTime;

        public EventIdAndTime(int id, DateTime eventTime) {
            this.id = id;
            this.eventTime = eventTime;
        }
    }
}
