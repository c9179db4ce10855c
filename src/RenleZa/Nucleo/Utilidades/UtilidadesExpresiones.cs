/*
 * Combines two predicate expressions into one lambda with && or ||, keeping the tree free of
 * Invoke calls. SwapVisitor rewrites e1's body so that each reference to e1's parameter becomes
 * e2's parameter. For x => x.A > 0 and y => y.B, And returns y => y.A > 0 && y.B.
 */
using System.Linq.Expressions;

namespace RenleZa.Nucleo.Utilidades
{
    public class UtilidadesExpresiones
    {
        public static Expression<Func<T, bool>> And<T>(Expression<Func<T, bool>> e1, Expression<Func<T, bool>> e2)
        {
            var invokedExpr = new SwapVisitor(e1.Parameters[0], e2.Parameters[0]).Visit(e1.Body);
            return Expression.Lambda<Func<T, bool>>(Expression.AndAlso(invokedExpr, e2.Body), e2.Parameters);
        }

        public static Expression<Func<T, bool>> Or<T>(Expression<Func<T, bool>> e1, Expression<Func<T, bool>> e2)
        {
            var invokedExpr = new SwapVisitor(e1.Parameters[0], e2.Parameters[0]).Visit(e1.Body);
            return Expression.Lambda<Func<T, bool>>(Expression.OrElse(invokedExpr, e2.Body), e2.Parameters);
        }

        private class SwapVisitor : ExpressionVisitor
        {
            private readonly Expression from, to;
            public SwapVisitor(Expression from, Expression to)
            {
                this.from = from;
                this.to = to;
            }
            public override Expression Visit(Expression node)
            {
                return node == from ? to : base.Visit(node);
            }
        }
    }
}
