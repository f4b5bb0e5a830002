/*
 * Exception type with the usual four constructors, each passing its arguments straight to the
 * Exception base; the protected one rebuilds an instance from serialized data.
 */
using System;
using System.Runtime.Serialization;

public class OutOfSpaceException : Exception {
    public OutOfSpaceException ( ) {
    }

    public OutOfSpaceException ( string _Message )
        : base ( _Message ) {
    }

    public OutOfSpaceException ( string _Message , Exception _Inner)
        : base ( _Message , _Inner ) {
    }

    protected OutOfSpaceException ( SerializationInfo _Info , StreamingContext _Context )
        : base ( _Info , _Context ) {
    }
}
