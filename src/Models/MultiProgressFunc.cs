/*
 * Async callback shape that takes a progress sink, a starting status and a cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DraveLia.MyProjectName.Models;

public delegate Task MultiProgressFunc(
    IProgress<ProgressStatus> progress,
    ProgressStatus staus,
    CancellationToken token);
