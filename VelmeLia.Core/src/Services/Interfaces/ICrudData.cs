/*
 * Declares synchronous create, read, update and delete operations on T, with single-item and
 * sequence overloads for writes. Reads and deletes select either by int id or by an
 * Expression<Func<T, bool>> predicate. Because the predicate is an expression tree and not a plain
 * delegate, an implementation can inspect or translate the condition, for example into a query,
 * instead of only running it in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace VelmeLia.Core.Services.Interfaces
{
    public interface ICrudData<T>
    {
        IEnumerable<T>           List();
        IEnumerable<T>           List(Expression<Func<T, bool>> predicate);
        T                        Get(int id);
        T                        Get(Expression<Func<T, bool>> predicate);
        T                        Update(T item);
        IEnumerable<T>           Update(IEnumerable<T> itens);
        T                        Create(T item);
        IEnumerable<T>           Create(IEnumerable<T> itens);
        T                        CreateOrUpdate(T item);
        IEnumerable<T>           CreateOrUpdate(IEnumerable<T> itens);
        void                     Delete(int id);
        void                     Delete(Expression<Func<T, bool>> predicate);
    }
}
