using System;
using UniRx;

public static class RxExtCandidate
{
  public static IObservable<T> DelayAllButFirst<T>(this IObservable<T> source, TimeSpan span)
  {
    // Subscribes to source once; the first item is never delayed, later ones by span.
    return source.Select((item, index) => index == 0 ? Observable.Return(item) : Observable.Return(item).Delay(span)).Merge();
  }
}
