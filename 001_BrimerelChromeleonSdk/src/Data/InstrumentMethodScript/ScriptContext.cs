/*
 * Holds the state shared by every element of one instrument method script: the Chromeleon method,
 * a ClientSymbols wrapper over its symbol table, the element factory, and two mappers that turn
 * Chromeleon nodes and command parameters into SDK objects by calling that factory. Both
 * constructors set the method, the symbols and the callback before calling Initialize, which
 * subscribes to the method's SymbolTableChanged. On that event Symbols is replaced and
 * ClientSymbolsChanged is raised. Edits go through PerformScriptAction or PerformExpressionAction,
 * which run the privilege callback first and turn Chromeleon errors into ScriptException.
 */
namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
    using Dionex.Chromeleon.InstrumentMethod.Interfaces;
    using System;
    using Brimerel.Chromeleon.Sdk.Instruments.Symbols;
   using Brimerel.Chromeleon.Sdk.Interfaces;
   using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;

   class ScriptContext
   {
      private Common.CachingObjectMapper<ISyntaxNode, IScriptElement> m_ElementMapper;
      private ScriptElementFactory m_ElementFactory;
      private ClientSymbols m_Symbols;
      private IMethod m_CmMethod;
      private Common.CachingObjectMapper<ICommandStepParameter, IStepParameter> m_StepParameterMapper;
      private Action m_PrivilegeCheckCallback;

      public ScriptContext(Dionex.Chromeleon.InstrumentMethod.Interfaces.IMethod cmMethod, Action privilegeCheckCallback)
      {
         m_CmMethod = cmMethod;
         m_Symbols = new ClientSymbols(cmMethod.SymbolTable);
         m_PrivilegeCheckCallback = privilegeCheckCallback;
         Initialize();
      }

      /// <summary>
      /// Creates a new Chromeleon method of the requested type over the caller's symbol table.
      /// CmMethodType returns (MethodType)int.MaxValue for any type other than separation method or
      /// online control, so the check below rejects those types before anything is created.
      /// </summary>
      public ScriptContext(ScriptType scriptType, ClientSymbols clientSymbols, Action privilegeCheckCallback)
      {
         var cmMethodType = ScriptHelpers.CmMethodType(scriptType);
         if (cmMethodType == (MethodType)int.MaxValue)
            throw new ScriptException(Properties.Resources.ScriptErrorUnsupportedScriptType);

         m_CmMethod = Dionex.Chromeleon.InstrumentMethod.Implementation.MethodFactory.CreateMethod(clientSymbols.CmSymbolTable, cmMethodType);
         m_Symbols = clientSymbols;
         m_PrivilegeCheckCallback = privilegeCheckCallback;
         Initialize();
      }

      /// <summary>
      /// The mapper lambdas read m_ElementFactory only when they are invoked, and the factory is
      /// assigned first. The subscription needs m_CmMethod, so this runs last in both constructors.
      /// </summary>
      private void Initialize()
      {
         m_ElementFactory = new ScriptElementFactory(this);
         m_ElementMapper = new Common.CachingObjectMapper<ISyntaxNode, IScriptElement>(
            adaptee => m_ElementFactory.CreateElement(adaptee)
            );
         m_StepParameterMapper = new Common.CachingObjectMapper<ICommandStepParameter, IStepParameter>(
            adaptee => m_ElementFactory.CreateStepParameter(adaptee)
            );
         m_CmMethod.SymbolTableChanged += OnCmMethodSymbolTableChanged;   
      }

      public ClientSymbols Symbols
      {
         get { return m_Symbols; }
         // Raises ClientSymbolsChanged only when the new instance differs from the current one by
         // the != comparison. It is set from the symbol-table handler below.
         private set
         {
            if (m_Symbols != value)
            {
               m_Symbols = value;
               RaiseClientSymbolsChanged();
            }
         }
      }

      private void RaiseClientSymbolsChanged()
      {
         var tempEvent = ClientSymbolsChanged;
         if (tempEvent != null)          
            tempEvent(this, EventArgs.Empty);
      }

      public event EventHandler ClientSymbolsChanged;

      public Action PrivilegeCheckCallback
      {
         get { return m_PrivilegeCheckCallback; }
      } 

      public Common.CachingObjectMapper<ISyntaxNode, IScriptElement> ElementMapper
      {
         get { return m_ElementMapper; }
      }

      public Common.CachingObjectMapper<ICommandStepParameter, IStepParameter> StepParameterMapper
      {
         get { return m_StepParameterMapper; }
      } 

      public ScriptElementFactory ElementFactory
      {
         get { return m_ElementFactory; }
      }

      /// <summary>
      /// The method itself is the mapped node, and CreateElement turns an IMethod into a Script
      /// bound to this context.
      /// </summary>
      public Interfaces.Data.InstrumentMethodScript.IScript RootElement
      {
         get { return ElementMapper.GetAdapter<IScript>(m_CmMethod); }
      }

      public IMethod CmMethod
      {
         get { return m_CmMethod; }
      }

      public SyntaxNodeEditContext EditContext
      {
         get { return SyntaxNodeEditContext.None; }
      }

      /// <summary>
      /// The callback runs before the action, so an exception from it stops the action. Only
      /// SemanticException is wrapped, with the original kept as the inner exception; any other
      /// exception propagates unchanged.
      /// </summary>
      public void PerformScriptAction(System.Action action)
      {
         PrivilegeCheckCallback();
         try
         {
            action();
         }
         catch (Dionex.Chromeleon.InstrumentMethod.Interfaces.SemanticException x)
         {
            throw new ScriptException(Properties.Resources.ScriptErrorGeneral, x);
         }
      }

      /// <summary>
      /// Follows the same pattern as PerformScriptAction but wraps ExpressionException instead. The
      /// factory uses it around expression parsing.
      /// </summary>
      public void PerformExpressionAction(System.Action action)
      {
         PrivilegeCheckCallback();
         try
         {
            action();
         }
         catch (Dionex.Chromeleon.Common.Symbols.Expressions.ExpressionException x)
         {
            throw new ScriptException(Properties.Resources.ScriptErrorGeneral, x);
         }
      }

      private void OnCmMethodSymbolTableChanged(object sender, EventArgs e)
      {
         Symbols = new ClientSymbols(m_CmMethod.SymbolTable);
      }
   }
}
