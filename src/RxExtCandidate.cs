using System;
using UniRx;

public static class RxExtCandidate
{
  public static IObservable<T> DelayAllButFirst<T>(this IObservable<T> source, TimeSpan span)
  {
    // Subscribes to source twice; the first item is never delayed, later ones by span.
    return source.Take(1).Concat(source.Skip(1).Delay(span));
  }
}
