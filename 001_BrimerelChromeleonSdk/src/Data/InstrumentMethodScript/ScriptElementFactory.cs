/*
 * Builds new script steps for SDK callers. Each creator asks Context.CmMethod for a Chromeleon
 * node, mostly inside Context.PerformScriptAction, and returns the SDK wrapper it gets from
 * Context.ElementMapper. The mapper in turn calls CreateElement or CreateStepParameter here to
 * build those wrappers. Symbol steps accept only properties and commands, and an optional
 * parameter expression is parsed into the node after it has been created.
 */
namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
    using Dionex.Chromeleon.InstrumentMethod.Interfaces;
    using System;
    using System.Linq;
    using Brimerel.Chromeleon.Sdk.Instruments.Symbols;
    using Brimerel.Chromeleon.Sdk.Interfaces;
    using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
    using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;

    class ScriptElementFactory: IScriptElementFactory
   {
      public ScriptElementFactory(ScriptContext context)
      {
         Context = context;
      }

      private ScriptContext Context { get; set; }

      public IStep CreateStep(ISymbol symbol)
      {
         CheckSymbolArgument(symbol);
         var cmStep = CreateCmSymbolStep(symbol);

         return Context.ElementMapper.GetAdapter<IStep>(cmStep);
      }

      /// <summary>
      /// Chromeleon resolves the path first and the result is checked afterwards. Only the created
      /// node shows whether the path named a property, a command or nothing at all.
      /// </summary>
      public IStep CreateStep(string symbolPath)
      {
         if (symbolPath == null)
            throw new ArgumentNullException("symbolPath");

         var cmStep = CreateCmSymbolStep(symbolPath);
         CheckResolvedSymbolPath(cmStep);

         return Context.ElementMapper.GetAdapter<IStep>(cmStep);
      }

      /// <summary>
      /// A null parameterExpression behaves like the overload without one, but an empty string is
      /// still passed to the parser.
      /// </summary>
      public IStep CreateStep(string symbolPath, string parameterExpression)
      {
         if (symbolPath == null)
            throw new ArgumentNullException("symbolPath");

         var cmStep = CreateCmSymbolStep(symbolPath);
         CheckResolvedSymbolPath(cmStep);
         SetExpression(cmStep, parameterExpression);

         return Context.ElementMapper.GetAdapter<IStep>(cmStep);
      }

      /// <summary>
      /// Unlike the path overloads, this one makes no check on the created node, since the symbol
      /// itself was already checked to be a property or a command.
      /// </summary>
      public IStep CreateStep(ISymbol symbol, string parameterExpression)
      {
         CheckSymbolArgument(symbol);
         var cmStep = CreateCmSymbolStep(symbol);
         SetExpression(cmStep, parameterExpression);

         return Context.ElementMapper.GetAdapter<IStep>(cmStep);
      }

      /// <summary>
      /// A stepType outside the six conditional kinds throws ArgumentException. The Chromeleon
      /// create calls for these kinds are not wrapped in PerformScriptAction, so the privilege
      /// callback does not run for them.
      /// </summary>
      public IStep CreateConditionalStep(StepType stepType)
      {
         var cmNode = CreateCmConditionalStep(stepType);

         return Context.ElementMapper.GetAdapter<IStep>(cmNode);
      }

      /// <summary>
      /// An invalid time is rejected up front. A valid one is converted by
      /// ScriptHelpers.CmMethodTime, so an initial time maps to Chromeleon's Initial and any other
      /// time to its minute value.
      /// </summary>
      public ITimeStep CreateTimeStep(MethodTime time)
      {
         if (!time.IsValid)
            throw new ArgumentException("Must be valid", "time");

         Dionex.Chromeleon.Common.DataTypes.MethodTime cmTime = ScriptHelpers.CmMethodTime(time);
         ITimeStepNode cmTimeStep = null;
         Context.PerformScriptAction(() => cmTimeStep = Context.CmMethod.CreateTimeStep(cmTime));

         return Context.ElementMapper.GetAdapter<ITimeStep>(cmTimeStep);
      }

      /// <summary>
      /// The comment text is set in a second script action, and only when it is non-null and
      /// non-empty. The privilege callback therefore runs twice in that case and once otherwise.
      /// </summary>
      public IStep CreateCommentStep(string comment)
      {
         ICommentNode cmNode = null;
         Context.PerformScriptAction(() => cmNode = Context.CmMethod.CreateComment());

         if (!string.IsNullOrEmpty(comment))
         {
            Context.PerformScriptAction(() => cmNode.Comment = comment);
         }

         return Context.ElementMapper.GetAdapter<IStep>(cmNode);
      }

      #region package internal

      /// <summary>
      /// Picks the wrapper by the first interface the node implements, in the order below.
      /// IIfBlockNode is tested before IIfNode, and property steps before command steps. A node
      /// that matches none of them gives null.
      /// </summary>
      internal ScriptElement CreateElement(ISyntaxNode cmNode)
      {
         if (cmNode is IStageNode)
            return new Stage(Context, cmNode as IStageNode);

         if (cmNode is IMethod)
            return new Script(Context);

         if (cmNode is ITimeStepNode)
            return new TimeStep(Context, cmNode as ITimeStepNode);

         if (cmNode is IPropertyStepNode)
            return new PropertyStep(Context, cmNode as IPropertyStepNode);

         if (cmNode is ICommandStepNode)
            return new CommandStep(Context, cmNode as ICommandStepNode);

         if (cmNode is IUnresolvedStepNode)
            return new UnresolvedStep(Context, cmNode as IUnresolvedStepNode);

         if (cmNode is ICommentNode)
            return new CommentStep(Context, cmNode as ICommentNode);

         // Conditional steps
         if (cmNode is IIfBlockNode)
            return new IfBlock(Context, cmNode as IIfBlockNode);

         if (cmNode is IIfNode)
            return new IfStep(Context, cmNode as IIfNode);

         if (cmNode is IElseIfNode)
            return new ElseIfStep(Context, cmNode as IElseIfNode);

         if (cmNode is IElseNode)
            return new ElseStep(Context, cmNode as IElseNode);

         if (cmNode is IWhileNode)
            return new WhileStep(Context, cmNode as IWhileNode);

         if (cmNode is ITriggerNode)
            return new TriggerStep(Context, cmNode as ITriggerNode);

         return null;
      }

      internal IStepParameter CreateStepParameter(ICommandStepParameter adaptee)
      {
         return new CommandStepParameter(Context, adaptee);
      } 

      #endregion

      #region private helpers

      private ISyntaxNode CreateCmConditionalStep(StepType stepType)
      {
         switch (stepType)
         {
            case StepType.IfBlock: return Context.CmMethod.CreateIfBlock();
            case StepType.If: return Context.CmMethod.CreateConditional(NodeType.If);
            case StepType.ElseIf: return Context.CmMethod.CreateConditional(NodeType.ElseIf);
            case StepType.Else: return Context.CmMethod.CreateConditional(NodeType.Else);
            case StepType.While: return Context.CmMethod.CreateConditional(NodeType.While);
            case StepType.Trigger: return Context.CmMethod.CreateConditional(NodeType.Trigger);
            default:
               throw new ArgumentException("Not a valid conditional step type", "stepType");
         }
      }

      /// <summary>
      /// A null result is reported later by CheckResolvedSymbolPath as an unresolved path.
      /// </summary>
      private ISymbolStepNode CreateCmSymbolStep(string symbolPath)
      {
         ISymbolStepNode cmStep = null;
         Context.PerformScriptAction(() => cmStep = Context.CmMethod.CreateSymbolStep(symbolPath));
         return cmStep;
      }

      /// <summary>
      /// The SDK symbol is translated into its Chromeleon counterpart through the context's current
      /// ClientSymbols, outside the script action.
      /// </summary>
      private ISymbolStepNode CreateCmSymbolStep(ISymbol symbol)
      {
         var cmSymbol = Context.Symbols.GetSymbolAdaptee(symbol);
         ISymbolStepNode cmStep = null;
         Context.PerformScriptAction(() => cmStep = Context.CmMethod.CreateSymbolStep(cmSymbol));
         return cmStep;
      }

      /// <summary>
      /// Routes the text to the one expression each node kind carries: the first command parameter,
      /// the property value or the condition. A command step with no parameters throws
      /// ScriptException, and nodes of any other kind are left untouched.
      /// </summary>
      private void SetExpression(ISyntaxNode cmStep, string expression)
      {
         if (expression == null) // ignore the call if null
            return;

         if (cmStep is ICommandStepNode)
         {
            var cmCommandStep = cmStep as ICommandStepNode;
            var cmParameter = cmCommandStep.StepParameters.FirstOrDefault();
            if (cmParameter == null)
               throw new ScriptException(Properties.Resources.StringErrorNoParameter);
            SetExpression(cmParameter.Expression, expression);
         }
         else if (cmStep is IPropertyStepNode)
            SetExpression((cmStep as IPropertyStepNode).ValueExpression, expression);
         else if (cmStep is IConditionNode)
            SetExpression((cmStep as IConditionNode).ConditionExpression, expression);
         
      }

      private void SetExpression(IValueExpression cmExpression, string expression)
      {
         // errors in expressions should raise an ExpressionException
         Context.PerformExpressionAction(() => cmExpression.Parse(expression, Dionex.Chromeleon.Common.Symbols.Expressions.ExpressionParseOptions.Standard));
      }

      /// <summary>
      /// Rejects a null node, and any node that is neither a property step nor a command step, with
      /// an ArgumentException on symbolPath.
      /// </summary>
      private void CheckResolvedSymbolPath(ISymbolStepNode node)
      {
         if (node == null)
            throw new ArgumentException("Couldn't resolve the symbol path", "symbolPath");

         if (!(node is IPropertyStepNode) && !(node is ICommandStepNode))
            throw new ArgumentException("Must be a reference to a property or a command", "symbolPath");
      }

      private void CheckSymbolArgument(ISymbol symbol)
      {
         if (symbol == null)
            throw new ArgumentNullException("symbol");
         if (!(symbol is IProperty || symbol is ICommand))
            throw new ArgumentException("Must be a property or a command", "symbol");
      }
      #endregion
   }
}
