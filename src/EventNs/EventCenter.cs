/*
 * Gives each category type its own reserved block of numbers and hands out one callback handler
 * per pair of category and event number. GetCategoryInfo computes a category's block once: its
 * size comes from the largest value among the type's public static fields, or 1 for IEventCatego
 * types. The block's start number then keys a CallbackHandlerContainer that holds that category's
 * handlers by event number. Every GetCallbackHandler overload comes down to a range check against
 * the category's MaxIndex and a lookup in that container. The generic lookups create and store a
 * handler on first request, while the non-generic one only returns what already exists.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using FrameworkNs.IoC;
using UnityEngine;

namespace FrameworkNs.EventNs
{
    [Service(true)]
    public class EventCenter
    {
        /// <summary>
        /// Running total of numbers reserved by all categories so far; the next category starts one
        /// past it.
        /// </summary>
        private ulong usedAmount;
        /// <summary>
        /// Caches each category type's block so it is allocated only once; without it, a second
        /// lookup would reserve a new block and split that type's handlers across two containers.
        /// </summary>
        private readonly Dictionary<Type, CategoryInfo> categoryInfos = new Dictionary<Type, CategoryInfo>();
        /// <summary>
        /// Handler containers keyed by a category's StartIndex, created on first use.
        /// </summary>
        private readonly Dictionary<ulong, CallbackHandlerContainer> eventHandlers = new Dictionary<ulong, CallbackHandlerContainer>();
        internal EventCenter() { }
        
        internal TCallbackHandler GetCallbackHandler<Tp, Idx, TCallbackHandler>(Idx eventIndex)
                where Idx : struct, IConvertible
                where TCallbackHandler : class, ICallbackHandler, new()
            {
                // eventIndex can be any IConvertible struct, such as an enum value; ToUInt32 with
                // a null provider gives the number checked against the category's MaxIndex in the
                // overload below.
                var number = eventIndex.ToUInt32(null);
                var type = typeof(Tp);
                var info = GetCategoryInfo(type);
                return GetCallbackHandler<TCallbackHandler>(info.StartIndex, info.MaxIndex, number);
            }
            internal TCallbackHandler GetCallbackHandler<Tp, TCallbackHandler>() where TCallbackHandler : class, ICallbackHandler, new()
            {
                var type = typeof(Tp);
                var info = GetCategoryInfo(type);
                // Overloads without an index use event number 1, which fits the MaxIndex of 1 that
                // GetEventMaxValue gives IEventCatego types.
                return GetCallbackHandler<TCallbackHandler>(info.StartIndex,info.MaxIndex, 1);
            }
            internal TCallbackHandler GetCallbackHandler<TCallbackHandler>(Type category)
                where TCallbackHandler : class, ICallbackHandler, new()
            {
                CategoryInfo info = GetCategoryInfo(category);
                return GetCallbackHandler<TCallbackHandler>(info.StartIndex, info.MaxIndex, 1);
            }

            /// <summary>
            /// 通过流水编号获取事件的回调处理程序
            /// </summary>
            /// <param name="startIndex">字段创建的起始编号</param>
            /// <param name="maxEventIndex">字段最大的事件编号</param>
            /// <param name="eventIndex">事件编号</param>
            /// <exception cref="ArgumentOutOfRangeException"></exception>
            internal TCallbackHandler GetCallbackHandler<TCallbackHandler>(ulong startIndex, uint maxEventIndex,  uint eventIndex)
                where TCallbackHandler : class, ICallbackHandler, new()
            {
                // The check is inclusive: with MaxIndex 5, numbers 0 through 5 are accepted and 6
                // throws.
                if (eventIndex > maxEventIndex) throw new ArgumentOutOfRangeException($"eventIndex[{eventIndex}]不能超过{maxEventIndex}");
                return GetCallbackHandlerContainer(startIndex).GetCallbackHandler< TCallbackHandler>(eventIndex);
            }

            /// <summary>
            /// Unlike the generic overloads, this one never creates a handler; it returns null when
            /// none has been requested yet for that number.
            /// </summary>
            internal ICallbackHandler GetCallbackHandler<Tp, Idx>(Idx eventIndex) where Idx : struct, IConvertible
            {
                var number = eventIndex.ToUInt32(null);
                var type   = typeof(Tp);
                CategoryInfo info = GetCategoryInfo(type);
                if (eventIndex.ToUInt32(null) > info.MaxIndex) throw new ArgumentOutOfRangeException($"eventIndex[{number}]不能超过{info.MaxIndex}");
                return GetCallbackHandlerContainer(info.StartIndex).GetCallbackHandler(number);
            }

            private CallbackHandlerContainer GetCallbackHandlerContainer(ulong index)
            {
                // Creates the container on first request, so callers never receive null here.
                if (eventHandlers.TryGetValue(index, out var handlers)) return handlers;
                handlers = new CallbackHandlerContainer();
                eventHandlers[index] = handlers;
                return handlers;
            }
            private class CallbackHandlerContainer
            {
                private Dictionary<uint, ICallbackHandler> callbackHandlers = new Dictionary<uint, ICallbackHandler>();
                public ICallbackHandler GetCallbackHandler(uint number)
                {
                    if (callbackHandlers.TryGetValue(number, out ICallbackHandler value)) return value;
                    return null;
                }
                
                public T GetCallbackHandler<T>( uint number) where T : class, ICallbackHandler, new()
                {
                    if (callbackHandlers.TryGetValue(number, out ICallbackHandler value))
                    {
                        T callBackHandler;
                        try
                        {
                            // A handler already stored under this number must be castable to T;
                            // asking for a different handler type on the same event throws an
                            // Exception naming both types instead of replacing the stored handler.
                            callBackHandler = (T)value;
                        }
                        catch (InvalidCastException)
                        {
                            throw new Exception($"无法将{value.GetType()}转换为{typeof(T)}");
                        }

                        return callBackHandler;
                    }
                    // The first request for a number decides which handler type lives there from
                    // then on.
                    T newHandler = new T();
                    callbackHandlers[number] = newHandler;
                    return newHandler;
                }
            }
            
            /// <summary>
            /// StartIndex is the first number of the category's block and MaxIndex its largest
            /// event number, so the block spans MaxIndex + 1 numbers.
            /// </summary>
            private struct CategoryInfo
            {
                public ulong StartIndex;
                public uint MaxIndex;
            }
            private CategoryInfo GetCategoryInfo(Type type)
            {
                if (categoryInfos.TryGetValue(type, out CategoryInfo info)) return info;
                info = new CategoryInfo();
                //创建一个起始索引
                try
                {
                    // Example: with usedAmount 0 and a type whose largest field is 5, StartIndex
                    // becomes 1 and usedAmount becomes 5 + 0 + 1 = 6; a next type with largest
                    // field 3 gets StartIndex 7 and leaves usedAmount at 10. checked turns ulong
                    // overflow into an OverflowException, rethrown as ArgumentOutOfRangeException
                    // before anything is cached.
                    info.StartIndex = checked(usedAmount + 1);
                }
                catch
                {
                    throw new ArgumentOutOfRangeException($"使用数量[{usedAmount}] 无可用空间");
                }
                info.MaxIndex = GetEventMaxValue(type);
                try
                {
                    usedAmount = checked(info.MaxIndex + usedAmount + 1);
                }
                catch
                {
                    throw new ArgumentOutOfRangeException($"{type}字段最大值[{info.MaxIndex}] + 使用数量[{usedAmount}]超过ulong.MaxValue");
                }
                categoryInfos[type] = info;
                return info;
            }
            private uint GetEventMaxValue(Type type)
            {
                // Types implementing IEventCatego count as a single event and are not scanned.
                if (typeof(IEventCatego).IsAssignableFrom(type)) return 1;
                uint max = 0;
                // Only public static fields count, which includes enum members and public
                // constants; a type with none yields 0, so only event number 0 is in range.
                var fields = type.GetFields(BindingFlags.Static | BindingFlags.Public);
                for (int i = 0; i < fields.Length; i++)
                {
                    if (fields[i].GetValue(null) is IConvertible convertible)
                    {
                        max = Math.Max(convertible.ToUInt32(null), max);
                    }
                }

                return max;
            }
    }
}
