namespace SynoVio.Interface
{
        /// <summary>
        /// A table record: DoField reads its values from one row, getidx gives the index it is
        /// stored under.
        /// </summary>
        public interface IContainer<T>
        {
                void DoField(T row);
                int getidx();
        }
}
