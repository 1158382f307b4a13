/*
 * Bit flags for kinds of tracked data; they can be combined with bitwise OR, and none is zero.
 */
using System;

[Flags]
public enum TrackingTypeEnum {
    none = 0,
    step = 1 << 0,
    reading = 1 << 1,
    calorie = 1 << 2,
    sleep = 1 << 3,
    photo = 1 << 4
}
