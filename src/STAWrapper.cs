using static Dorlalix.P5.WPF.Utils.Text.WpfLib;

namespace Dorlalix.P5.WPF.Utils
{
    /// <summary>
    /// Обертка вокруг STA поточного класса создающая экземпляр класса
    /// внутри STA потока, и выполняющая все вызовы методов обернутого класса
    /// из STA потока.
    /// </summary>
    public class STAWrapper<T> where T: new()
    {
        /// <summary>
        /// Экземпляр класса находящийся в STA потоке
        /// </summary>
        private T instanceSTA;

        /// <summary>
        /// Вызывается в конструкторе для инициализации экземпляра класса
        /// </summary>
        protected void Initialize()
        {
            // Creates T on the STA thread through its parameterless constructor, which where T:
            // new() ensures exists.
            instanceSTA = StaHolder.CreateObject<T>();
        }

        public STAWrapper()
        {
            // Calling Initialize again replaces instanceSTA without disposing the earlier
            // instance.
            this.Initialize();
        }

        /// <summary>
        /// Вызов метода обернутого класса
        /// </summary>
        public G Invoke<G>(string name, params object[] args)
        {
            // name resolves to a public method or, failing that, a property, with arguments
            // matched exactly by runtime type.
            return StaHolder.Invoke<T, G>(instanceSTA, name, args);
        }

        public void Invoke(string name, params object[] args)
        {
            StaHolder.Invoke(instanceSTA, name, args);
        }

        public void DisposeObject()
        {
            // Has no effect on the STA side unless T implements IDisposable; instanceSTA stays set
            // afterwards.
            StaHolder.DisposeObject(instanceSTA);
        }
    }
}
