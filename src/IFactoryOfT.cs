/*
 * Defines factory interfaces that create one product, one product from an input, or a batch
 * written into a collection the caller supplies. Each interface fills in IFactory.ProductType as
 * typeof(TProduct) by default. CommonFactory implements the simplest form by calling a stored
 * delegate.
 */
using System;
namespace FrameworkNs
{

public interface IFactory<out TProduct> : IFactory
{
    TProduct CreateProduct();

    System.Type IFactory.ProductType
        { get => typeof(TProduct); }
}

public interface IFactory<in TType, out TProduct> : IFactory
{
    TProduct CreateProduct(TType type);

    System.Type IFactory.ProductType
        { get => typeof(TProduct); }
}

public interface IBatchFactory<TProduct> : IFactory
{
    void CreateProducts(System.Collections.Generic.ICollection<TProduct> products);

    System.Type IFactory.ProductType
        { get => typeof(TProduct); }
}

public interface IBatchFactory<in TType, TProduct> : IFactory
{
    void CreateProducts(TType type, System.Collections.Generic.ICollection<TProduct> products);

    System.Type IFactory.ProductType
        { get => typeof(TProduct); }
}


public class CommonFactory<T> : IFactory<T>
{
    
    private readonly System.Func<T> factory;
    
    public CommonFactory(System.Func<T> factory)
    {
        this.factory = factory;
    }

    public T CreateProduct()
    {
        // The delegate is invoked without a null check, so it must be non-null.
        return factory.Invoke();
    }
}
    
}
