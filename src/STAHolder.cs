using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Forms;
using Dorlalix.P5.WinDefs;

namespace Dorlalix.P5.WPF.Utils
{
    /// <summary>
    /// Обертка вокруг объекта WPF, позволяющая работать с ним из Win32 приложения
    /// </summary>
    public class STAHolder
    {
        /// <summary>
        /// Command codes are written by the caller before posting staMessage and read by the STA
        /// thread when the message arrives.
        /// </summary>
        private enum STAHolderCommand
        {
            /// <summary>
            /// Ничего не делать
            /// </summary>
            shcUndefined = 0,
            /// <summary>
            /// Invoke - вызов метода в целевом классе.
            /// </summary>
            shcInvoke = 1,
            /// <summary>
            /// InvokeResult - вызов метода в целевом классе с возвращением результата.
            /// </summary>
            shcInvokeResult = 2,
            /// <summary>
            /// Создать объект
            /// </summary>
            shcCreate = 3,
            /// <summary>
            /// Освободить объект
            /// </summary>
            shcDispose = 4
        }

        /// <summary>
        /// Used only inside the isolated section, since Cache has no locking of its own.
        /// </summary>
        InfoHolderMap infoHolders = new InfoHolderMap();

        /// <summary>
        /// Команда для STA потока
        /// </summary>
        private STAHolderCommand command;

        /// <summary>
        /// STA поток для WPF
        /// </summary>
        private Thread staThread;

        private MemberInfo memberInfo;

        /// <summary>
        /// Private thread message id in the WM_USER range; nothing else posted to this thread may
        /// use it.
        /// </summary>
        private static uint staMessage = 2258;

        /// <summary>
        /// Signalled by the STA thread once after startup and once after each command.
        /// </summary>
        private WinEvent resultEvent;

        /// <summary>
        /// Serves as the lock around each public call: WaitOne enters, and Set in finally leaves.
        /// </summary>
        private WinEvent isolatedEvent;

        /// <summary>
        /// result, error, target and args are shared with the STA thread. They are written before
        /// the post and read after resultEvent, and isolatedEvent keeps calls from overlapping.
        /// </summary>
        private Object result;

        /// <summary>
        /// Ошибка, возникшая в STA потоке при выполнении команды
        /// </summary>
        private ExceptionDispatchInfo error;

        private Object target;

        /// <summary>
        /// Set by the STA thread for shcInvokeResult only; non-null means result holds the
        /// serialized form.
        /// </summary>
        private ISTAWraperObjectSerializer resultSerializer = null;

        private bool useSerializers;

        private SerializersMap serializers = new SerializersMap();

        /// <summary>
        /// Native thread id, because PostThreadMessage takes this id rather than ManagedThreadId.
        /// </summary>
        private uint staThreadId;

        private Object[] args;

        /// <summary>
        /// Конструктор запускает STA поток, и ждет его инициализации.
        /// </summary>
        public STAHolder()
        {
            staThread = new Thread(STAThreadBody);
            // Background, so this thread does not keep the process alive; its loop ends only on
            // WM_QUIT.
            staThread.IsBackground = true; 
            // Must be set before Start, because WPF objects require an STA thread.
            staThread.SetApartmentState(ApartmentState.STA);
            resultEvent = new WinEvent(false, false);
            isolatedEvent = new WinEvent(false, true);
            staThread.Start(this);
            // Returns only once the STA thread has a message queue and has stored its id, so the
            // first PostThreadMessage cannot be lost.
            resultEvent.WaitOne();
        }

        /// <summary>
        /// Blocks until the STA thread finishes the current command, then rethrows its exception on
        /// this thread.
        /// </summary>
        private void WaitForResultEvent()
        {
            resultEvent.WaitOne();
            this.command = STAHolderCommand.shcUndefined;

            //Передаем вызывающему ошибку из STA потока
            if (error != null)
                error.Throw();
        }

        private static void STAThreadBody(Object Obj)
        {
            //Это функция будет исполняться в STA потоке


            STAHolder holder = (STAHolder)Obj;

            // Written before resultEvent is set, and the constructor waits for that signal.
            holder.staThreadId = Win.GetCurrentThreadId();

            //Создаем очередь сообщений потока до сигнала, иначе PostThreadMessage до GetMessage не доходит
            System.Windows.Interop.MSG message;
            Win.PeekMessage(out message, IntPtr.Zero, 0, 0, WinConst.PM_NOREMOVE);

            //Даем сигнал что STA поток инициализирован
            holder.resultEvent.Set();

            //STA поток будет выполнять цикл в котором он будет реагировать на сообщения,
            //посылаемые сюда из основного потока. Для реагирования на сообщения необходима
            //очередь сообщений потока, она создана выше.
            while (Win.GetMessage(out message, IntPtr.Zero, 0, 0))
            {
                //Если сообщение относится к нашему протоколу приема сообщений, то мы
                //выполняем соответствующую команду, иначе пересылаем сообщение в очередь
                //WPF, что бы не нарушить работу с сообщениями
                if (message.message == staMessage)
                {
                    // The finally sets resultEvent even if an exception escapes, so the caller
                    // never waits forever.
                    try
                    {
                        try
                        {
                            //Десериализуем если необходимо
                            if (holder.useSerializers)
                                holder.serializers.DeserializeArgs(holder.args);

                            // Cleared before every command, so a value from an earlier call cannot
                            // be returned.
                            holder.result = null;
                            holder.error = null;

                            switch (holder.command)
                            {
                                case STAHolderCommand.shcCreate:
                                    // target is ignored for constructors. memberInfo is null when
                                    // no constructor fit, and the exception that follows is
                                    // reported to the caller.
                                    holder.result = ReflectionInvoker.InternalInvoke<Object>(holder.memberInfo, holder.target, holder.args);
                                    break;
                                case STAHolderCommand.shcDispose:
                                    // Objects that are not IDisposable are left as they are,
                                    // without an error.
                                    if (holder.target is IDisposable)
                                        (holder.target as IDisposable).Dispose();
                                    break;
                                case STAHolderCommand.shcInvoke:
                                    ReflectionInvoker.InternalInvoke(holder.memberInfo, holder.target, holder.args);
                                    break;
                                case STAHolderCommand.shcInvokeResult:
                                    holder.result = ReflectionInvoker.InternalInvoke<Object>(holder.memberInfo, holder.target, holder.args);

                                    //Сериализуем если необходимо
                                    if (holder.result is ISTAWrapperObject && holder.useSerializers)
                                    {
                                        holder.resultSerializer = (holder.result as ISTAWrapperObject).Serializer;
                                        // The caller turns this back into an object with
                                        // resultSerializer.Load.
                                        holder.result = holder.resultSerializer.Save(holder.result);
                                    }
                                    else
                                        holder.resultSerializer = null;

                                    break;
                            }
                        }
                        catch (Exception e)
                        {
                            // Unwraps TargetInvocationException so the caller sees the member's
                            // own exception, rethrown with its original stack trace.
                            holder.error = ExceptionDispatchInfo.Capture(e is TargetInvocationException ? e.InnerException : e);
                        }
                    }
                    finally
                    {
                        holder.resultEvent.Set();
                    }
                }
                else
                {
                    // Other messages are dispatched normally, so WPF windows on this thread keep
                    // working.
                    Win.TranslateMessage(ref message);
                    Win.DispatchMessage(ref message);
                }
            }
        }

        /// <summary>
        /// Создать экземпляр объекта STA класса
        /// </summary>
        /// <typeparam name="G">Тип объекта</typeparam>
        /// <param name="args">Аргументы конструктора</param>
        /// <returns>Созданный объект</returns>
        public G CreateObject<G>(params Object[] args)
        {
            //Изолируем вызов для потокобезопасности
            isolatedEvent.WaitOne();
            try
            {
                // Must not be called from the STA thread itself: that thread would post to its own
                // queue and then wait for a result it cannot produce.
                memberInfo = infoHolders.Get<G>().LookupConstructor(args);
                //Выполняем команду
                this.command = STAHolderCommand.shcCreate;

                //Сохраняем параметры вызова
                this.args = args;

                //Сериализуем параметры если нужно
                if (useSerializers)
                    serializers.SerializeArgs(args);

                // Posted only after every field is written; the STA thread reads the fields when
                // the message arrives.
                Win.PostThreadMessage(this.staThreadId, staMessage, UIntPtr.Zero, IntPtr.Zero);

                //Ждем выполнения команды
                WaitForResultEvent();

                return (G)this.result;
            }
            finally
            {
                //Конец изоляции
                isolatedEvent.Set();
            }
        }
        
        /// <summary>
        /// Разрушить экземпляр объекта STA класса
        /// </summary>
        /// <typeparam name="T">Тип объекта</typeparam>
        /// <param name="obj">Объект</param>
        public void DisposeObject<T>(T obj)
        {
            //Изолируем вызов для потокобезопасности
            isolatedEvent.WaitOne();
            try
            {
                //Выполняем команду
                this.command = STAHolderCommand.shcDispose;

                // target is the only input for shcDispose; args keep their last values and are not
                // used.
                this.target = obj;
                Win.PostThreadMessage(this.staThreadId, staMessage, UIntPtr.Zero, IntPtr.Zero);

                //Ждем выполнения команды
                WaitForResultEvent();
            }
            finally
            {
                //Конец изоляции
                isolatedEvent.Set();
            }
        }

        /// <summary>
        /// Вызвать метод STA объекта и получить результат обратно
        /// </summary>
        public G Invoke<T, G>(T obj, string name, params object[] args)
        {
            //Изолируем вызов для потокобезопасности
            isolatedEvent.WaitOne();
            try
            {
                // withResult true lets a name with no arguments resolve to a property getter.
                memberInfo = infoHolders.Get<T>().Lookup(name, args, true);
                //Выполняем команду
                this.command = STAHolderCommand.shcInvokeResult;

                //Сохраняем параметры вызова
                this.args = args;
                this.target = obj;

                //Сериализуем параметры если нужно
                if (useSerializers)
                    serializers.SerializeArgs(args);

                Win.PostThreadMessage(this.staThreadId, staMessage, UIntPtr.Zero, IntPtr.Zero);

                //Ждем выполнения команды
                WaitForResultEvent();

                G toReturn = (G)this.result;
                //Десериализуем если есть сериализатор
                if (resultSerializer != null)
                    toReturn = (G)resultSerializer.Load(this.result);
                return toReturn;
            }
            finally
            {
                //Конец изоляции
                isolatedEvent.Set();
            }
        }

        /// <summary>
        /// Вызвать метод STA объекта без возврата результата
        /// </summary>
        public void Invoke<T>(T obj, string name, params object[] args)
        {
            //Изолируем вызов для потокобезопасности
            isolatedEvent.WaitOne();
            try
            {
                // withResult false, so only a method or, with one argument, a property setter can
                // match.
                memberInfo = infoHolders.Get<T>().Lookup(name, args, false);
                //Выполняем команду
                this.command = STAHolderCommand.shcInvoke;

                this.args = args;
                this.target = obj;

                //Сериализуем параметры если нужно
                if (useSerializers)
                    serializers.SerializeArgs(args);

                Win.PostThreadMessage(this.staThreadId, staMessage, UIntPtr.Zero, IntPtr.Zero);

                //Ждем выполнения команды
                WaitForResultEvent();
            }
            finally
            {
                //Конец изоляции
                isolatedEvent.Set();
            }
        }
    }
}
