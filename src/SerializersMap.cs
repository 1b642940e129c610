/*
 * Swaps each ISTAWrapperObject argument for what its serializer saves, keyed by array index, then
 * loads those positions back with the same serializers. Call SerializeArgs before DeserializeArgs.
 */
namespace Dorlalix.P5.WPF.Utils
{
    using System;
    using System.Collections;
    
    public class SerializersMap
    {
        public void SerializeArgs(object[] args)
        {
            // Clearing first stops indexes left by an earlier call from being loaded again.
            serializers.Clear();
            for (int ind = 0; ind < args.Length; ind++)
            {
				if (args[ind] is ISTAWrapperObject)
				{
					ISTAWrapperObject el = args[ind] as ISTAWrapperObject;
					
			    	serializers.Add(ind, el.Serializer);
			        args[ind] = el.Serializer.Save(el);
				}
			}
        }
        
        public void DeserializeArgs(object[] args)
        {
            for (int ind = 0; ind < args.Length; ind++)
            {
			   	if(serializers.Contains(ind))
			   	{
			   		ISTAWraperObjectSerializer eser = serializers[ind] as ISTAWraperObjectSerializer;
				   	args[ind] = eser.Load(args[ind]);
			   	}
			}
        }
        
        Hashtable serializers = new Hashtable();
    }
}
