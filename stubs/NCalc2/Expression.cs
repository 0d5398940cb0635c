// Stand-in for NCalc2's Expression, which NuGet does not serve: only what the engine calls,
// handing the evaluation on to NCalcSync (namespace NCalc).
namespace NCalc2
{
    public class Expression
    {
        private readonly NCalc.Expression expression;

        public Expression(string text)
        {
            expression = new NCalc.Expression(text);
        }

        public object Evaluate()
        {
            return expression.Evaluate();
        }
    }
}
